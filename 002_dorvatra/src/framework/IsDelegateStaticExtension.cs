using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.framework
{
    public static class IsDelegateStaticExtension
    {
        /// <summary>
        /// This will check wheter a delegate is static or an instance
        /// </summary>
        public static bool IsStatic(this System.Delegate function)
        {
            // instance delegates are closures over 'this', in this case we assume
            // the instance is not going to be stored and the reference will die
            // as soon as the function is exhausted, though we need to retain a reference
            // to it, for our case, we just assume it will be the same one (the same closure instance,
            // at the same moment, in the same condition, with the same code)
            // as this is used in cache key info
            if (function.Target == null)
                return true;

            // now because the C# compiler produces some really weird things with caching
            // and anonimous tyes, we need to take this into account too
            // they have the prefix CS$<>9__
            // and that cache variable is never reclaimed
            if (knownStaticLambdaInstances.Contains(function.Target))
                return true;

            // A target whose type name ends in "<>c" is treated as the shared holder of
            // non-capturing lambdas, so the delegate counts as static.
            string elide = function.Target.ToString();
            bool isStatic = elide.EndsWith("<>c");

            // in the case where it would be static then we remember this instance
            // so a future encounter is considered to be static
            if (isStatic)
                knownStaticLambdaInstances.Add(function.Target);

            // The cache only grows; targets added here are held for the life of the process.
            return isStatic;
        }

        /// <summary>
        /// Plain HashSet with no locking, so concurrent callers of IsStatic share it unguarded.
        /// </summary>
        private static HashSet<object> knownStaticLambdaInstances = new HashSet<object>();
    }
}
