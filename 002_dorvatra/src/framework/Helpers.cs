/*
 * Two small utilities: a first-match index search over any sequence, and a disposable struct that
 * keeps a file open exclusively while in use.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace dorvatra.framework
{
    internal static class EnumerableCustomExtensions
    {
        public static int FirstIndex<T>(this IEnumerable<T> source, Predicate<T> predicate )
        {
            var index = 0;
            foreach ( var t in source )
            {
                if ( predicate( t ) )
                    return index;
                index++;
            }
            // If nothing matches, including an empty source, this throws instead of returning a
            // sentinel such as -1.
            throw new InvalidOperationException();
        }
    }

    internal struct FileLock : IDisposable
    {
        private readonly FileStream fs;

        public void Dispose()
        {
            fs.Close();
        }
        
        public FileLock(string path)
        {
            // OpenOrCreate creates a missing file, and FileShare.None makes other opens of it fail
            // until Dispose closes the stream.
            fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
    }
}
