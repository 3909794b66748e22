/*
 * Represents a georadar plan stored as a row in GEOPLANS. Raw text lines (FileData) come either
 * from the database or from imported files. ParseFileData turns them into ApproxyEntry points
 * shifted by the plan's X, Y and Z. Coordinate bounds are computed lazily from those points and
 * cached until ResetMin clears them. Save reparses and then writes the lines back, so PlanData and
 * the stored blob describe the same data.
 */
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBUtil;
using System.IO;
using System.Data;
using System.Windows;

namespace dorvatra.models
{
  public class GeoRadarPlan
  {
    /// <summary> уникальный идентификатор плана </summary>
    public int Id { get; set; }

    /// <summary> x координата разреза в абсолютных координатах </summary>
    public double X { get; set; }

    /// <summary> y координата разреза в абсолютных координатах </summary>
    public double Y { get; set; }

    /// <summary> z координата разреза в абсолютных координатах </summary>
    public double Z { get; set; }

    /// <summary> угол поворота плана </summary>
    public double Angle { get; set; }

    /// <summary> Название плана </summary>
    public string Name { get; set; }

    /// <summary> guid разреза </summary>
    public string guid { get; set; }

    /// <summary> Комментарий к разрезу</summary>
    public string Comment { get; set; }

    /// <summary>
    /// These starting values act as "not yet computed" markers. Each bound getter compares against
    /// them, and ResetMin restores them whenever the data is reloaded.
    /// </summary>
    private double _MinX = 9.9999999999E+10;
    private double _MaxX = -9.9999999999E+10;
    private double _MinY = 9.9999999999E+10;
    private double _MaxY = -9.9999999999E+10;
    private double _MinZ = 9.9999999999E+10;
    private double _MaxZ = -9.9999999999E+10;

    /// <summary> данные из файла(все столбики), смещенные на координаты плана</summary>
    private List<ApproxyEntry> _PlanData = new List<ApproxyEntry>();
    public List<ApproxyEntry> PlanData
    {
      get
      { return _PlanData; }
    }

    /// <summary>
    /// Each line holds four space-separated fields: a Z offset, an X offset, a Y offset and the
    /// value. ImportFiles builds that layout, and ParseFileData reads it.
    /// </summary>
    private List<string> FileData = new List<string>();
    /// <summary> Обнуляет минимумы и максимумы</summary>
    public void ResetMin()
    {
      _MinX = 9.9999999999E+10;
      _MaxX = -9.9999999999E+10;
      _MinY = 9.9999999999E+10;
      _MaxY = -9.9999999999E+10;
      _MinZ = 9.9999999999E+10;
      _MaxZ = -9.9999999999E+10;
    }

    /// <summary> Минимальная координата x в интерполированной матрице</summary>
    public double minX { get 
      {
        // When the plan has no points, the getter returns 0 without caching it. The marker stays
        // in place, so a later call recomputes once data arrives.
        if (_MinX != 9.9999999999E+10)
          return _MinX;
        if (_PlanData != null && _PlanData.Count > 0)
        {
          _MinX = _PlanData.Min(x => x.x);
          return _MinX;
        }
        else
          return 0;
      } }

    /// <summary> Максимальная координата x в интерполированной матрице</summary>
    public double maxX { get 
      {
        if (_MaxX != -9.9999999999E+10)
          return _MaxX;
        if (_PlanData != null && _PlanData.Count > 0)
        {
          _MaxX = _PlanData.Max(x => x.x);
          return _MaxX;
        }
        else                
          return 0;
      } }

    /// <summary> Минимальная координата z в интерполированной матрице</summary>
    public double minZ { get 
      {
        if (_MinZ != 9.9999999999E+10)
          return _MinZ;
        if (_PlanData != null && _PlanData.Count > 0)
        {
          _MinZ = _PlanData.Min(x => x.z);
          return _MinZ;
        }
        else
          return 0;
      } }

    /// <summary> Максимальная координата y в интерполированной матрице</summary>
    public double maxY { get 
      {
        if (_MaxY != -9.9999999999E+10)
          return _MaxY;
        if (_PlanData != null && _PlanData.Count > 0)
        {
          _MaxY = _PlanData.Max(x => x.y);
          return _MaxY;
        }
        else
          return 0;
      } }

    /// <summary> Минимальная координата y в интерполированной матрице</summary>
    public double minY { get 
      {
        if (_MinY != 9.9999999999E+10)
          return _MinY;
        if (_PlanData != null && _PlanData.Count > 0)
        {
          _MinY = _PlanData.Min(x => x.y);
          return _MinY;
        }
        else
          return 0;
      } }

    /// <summary> Максимальная координата z в интерполированной матрице</summary>
    public double maxZ { get 
      {
        if (_MaxZ != -9.9999999999E+10)
          return _MaxZ;
        if (_PlanData != null && _PlanData.Count > 0)
        {
          _MaxZ = _PlanData.Max(x => x.z);
          return _MaxZ;
        }
        else
          return 0;

      } 
    }

    /// <summary>
    /// An empty guid gets a fresh one. A positive pid loads the row and parses its lines. Otherwise
    /// a new Id is taken from the database and the plan starts empty.
    /// </summary>
    public GeoRadarPlan(int pid = 0, string guid = "")
    {
      if (guid == "")
        guid = System.Guid.NewGuid().ToString();
      this.guid = guid;
      if (pid > 0)
      {
        Id = pid;
        ResultData res = App.db.OpenSQLP("select NAME, comment, X, Y, Z, ANGLE, FILEDATA from geoplans where id = @p1", new object[] { Id });
        foreach (DataRow dr in res.Data.Rows)
        {
          Name = dr["name"].ToString();
          Comment = dr["comment"].ToString();
          X = (double)dr["X"];
          Y = (double)dr["Y"];
          Z = (double)dr["Z"];
          Angle = (double)dr["angle"];
          string fdata = dr["filedata"].ToString();
          
          // Save ends every line with "\n", so splitting leaves a trailing empty string;
          // ParseFileData skips it.
          FileData = fdata.Split((char)'\n').ToList();
        }
        ParseFileData();
      }
      else
        Id = App.db.GetId("GEOPLANS");

    }
    #region Работа с файлорвыми данными

    /// <summary>
    /// Replaces any previous data. Each file name needs at least five space-separated tokens, and
    /// each line needs at least three fields. Lines whose third field is "NaN" are dropped. For
    /// example, a fifth name token "2" gives -2, so the line "10 20 0.7" is stored as "-2 10 20
    /// 0.7".
    /// </summary>
    public void ImportFiles(string[] filenames)
    {
      FileData.Clear();
      ResetMin();
      for (int i = 0; i < filenames.Length; i++)
      {
        string[] parts = Path.GetFileName(filenames[i]).Split((char)' ');
        double y = -Helper.getDbl(parts[4]);
        string[] lines = File.ReadAllLines(filenames[i]);
        foreach(string l in lines)
        {
          string[] vals = l.Split(' ');
          if(vals[2] != "NaN")
            FileData.Add(y.ToString() + " " + l);
        }
      }
      ParseFileData();
      Save();
    }


    /// <summary> возвращает текст информации о данных в файле</summary>
    public string DataText
    {
      // Recomputes the spans directly from the points rather than using the cached bounds. The
      // result has the form "dx X dy X dz", or a dictionary label when no data is loaded.
      get
      {
        string s = "";
        if (_PlanData != null && _PlanData.Count > 0)
        {
          s += _PlanData.Max(x => x.x) - _PlanData.Min(x => x.x);
          s += " X " + (_PlanData.Max(x => x.y) - _PlanData.Min(x => x.y)).ToString();
          s += " X " + (_PlanData.Max(x => x.z) - _PlanData.Min(x => x.z)).ToString();
        }
        else
          s = App.Dict.GetValue("LBL_GEOPLANNODATA", "Данные не загружены").ToString();
        return s;

      }
    }

    /// <summary> разбор строки файловых данных</summary>
    public void ParseFileData()
    {
      _PlanData.Clear();
      ResetMin();
      if (FileData.Count > 0)
        foreach (string l in FileData)
        {
          if (l == "")
            continue;
          string[] vals = l.Split(' ');
          // Continuing the example above, "-2 10 20 0.7" becomes an entry at (X+10, Y+20, Z-2)
          // with value 0.7.
          _PlanData.Add(new ApproxyEntry(X + Helper.getDbl(vals[1]), Y + Helper.getDbl(vals[2]), Z + Helper.getDbl(vals[0]), Helper.getDbl(vals[3])));
        }
    }
    #endregion

    /// <summary> Удаляет объект по его id</summary>
    public void Delete()
    {
      // Only the database row is removed; the in-memory points and lines are left as they are.
      App.db.ExecSQLP("delete from GEOPLANS where id = @p1 ", new object[] { Id });
    }

    /// <summary> Сохраняет состояние объекта в БД</summary>
    public void Save()
    {
      // Reparsing first keeps PlanData and the bounds in step with the lines about to be stored.
      ParseFileData();
      using (MemoryStream srcstream = new MemoryStream())
      {
        StreamWriter w = new StreamWriter(srcstream, Encoding.Default);
        foreach (string fd in FileData)
          w.Write(fd + "\n");
        // Flush moves the buffered text into srcstream before the stream is handed to the blob
        // write.
        w.Flush();

        // This statement updates the row with the same ID if one exists and inserts it otherwise.
        // It links the plan to the current project.
        App.db.PutStringStreamToBlob("update or insert into GEOPLANS (FILEDATA, ID, LINK_PROJECTS, NAME, comment, X, Y, Z, ANGLE, GUID ) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10) matching (id)",
                          new object[] { srcstream, Id, App.prj.id, Name, Comment, X, Y, Z, Angle, guid });
      }
    }

  }
}
