/*
 * Keeps the game's SQLite database in one file and routes every query through a lazily created
 * singleton connection. At startup CheckDBStatus compares a version number read from a packaged
 * file with the stored Version parameter. When they differ, integer parameters and per-image
 * CountOK values are held in static dictionaries, the file is replaced with the packaged copy, the
 * connection is reopened and those values are written back. If the check throws, InitDB deletes
 * the file and rebuilds every table from a packaged CSV. Most read helpers catch exceptions and
 * return null, 0 or an empty list.
 */
using System;
using System.Collections.Generic;
using SQLite.Net;
using System.IO;
using System.Linq;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Extensions;

namespace GameEngine
{
    public class DBController
    {
        /// <summary>
        /// Created on the first read of Instance and then shared by every static helper.
        /// </summary>
        private static DBController instance;

        private SQLiteConnection DB;
        public int DBVersion;

        /// <summary>
        /// Maps Img to CountOK while a migration runs; RestoreParameters sets it back to null.
        /// </summary>
        private static Dictionary<string, int> okCount;
        /// <summary>
        /// Maps a parameter Id to its Value while a migration runs.
        /// </summary>
        private static Dictionary<int, int> paramValues;

        /// <summary>
        /// Passes false, so the existing file is opened without being deleted.
        /// </summary>
        private DBController()
        {
            DBConnect(false);
        }

        public static DBController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DBController();
                }
                return instance;
            }
        }

        /// <summary>
        /// With inReset true, the open connection is closed and the file is deleted before
        /// reconnecting, so the new connection starts from an empty database.
        /// </summary>
        private void DBConnect(bool inReset)
        {
            var folderPath = Path.Combine(GameController.platform.GetMyFolder(), "welnozo.sqlitedb");
            if (inReset)
            {
                DB.Close();
                GameController.platform.DeleteFile(folderPath);
            }
            DB = new SQLiteConnection(GameController.platform.GetSQLitePlatform(), folderPath);
        }

        /// <summary>
        /// Errors are swallowed, so a missing table leaves one or both dictionaries empty and the
        /// migration still continues. Only translations with a nonzero CountOK are kept; a repeated
        /// Img makes Add throw, which stops copying at that point.
        /// </summary>
        private void SaveParameters()
        {
            okCount = new Dictionary<string, int>();
            paramValues = new Dictionary<int, int>();
            try
            {
                var l = DBController.GetCollection<WelnozoParameterInt>();
                foreach (var p in l)
                {
                    paramValues.Add(p.Id, p.Value);
                }
                var l2 = DBController.GetCollection<WelnozoTranslate>();
                foreach (var p in l2)
                {
                    if (p.CountOK != 0)
                    {
                        okCount.Add(p.Img, p.CountOK);
                    }
                }
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Needs SaveParameters to run first, because the dictionaries are null otherwise. It runs
        /// against the freshly copied file, matches translations by Img rather than Id, and uses
        /// SetParameter, which creates a missing row.
        /// </summary>
        private void RestoreParameters()
        {
            foreach (var k in paramValues.Keys)
            {
                SetParameter((ParameterEnum)k, paramValues[k]);
            }

            var l2 = DBController.GetCollection<WelnozoTranslate>();
            foreach (var p in l2)
            {
                if (okCount.ContainsKey(p.Img))
                {
                    p.CountOK = okCount[p.Img];
                    Update(p);
                }
            }
            okCount = null;
            paramValues = null;
        }

        /// <summary>
        /// The order matters: save, close, replace the file with the packaged copy, reconnect, then
        /// restore. The version is written last, so it is recorded only after the restore has
        /// finished.
        /// </summary>
        private void Migrate(int inVersion)
        {
            SaveParameters();
            // The connection is closed before the file is deleted and overwritten.
            DB.Close();
            var databasePath = Path.Combine(GameController.platform.GetMyFolder(), "welnozo.sqlitedb");
            try
            {
                // A failed delete is ignored; the write that follows replaces the file's contents.
                GameController.platform.DeleteFile(databasePath);
            }
            catch
            {

            }
            GameController.platform.WriteFileFromStream(GameController.setup.GetBasicFileStream("welnozo.sqlitedb"), databasePath);
            DB = new SQLiteConnection(GameController.platform.GetSQLitePlatform(), databasePath);
            RestoreParameters();
            SetParameter(ParameterEnum.Version, inVersion);
        }

        /// <summary>
        /// If the version file cannot be read or parsed, DBVersion keeps its previous value.
        /// Example: the file says 3 and the stored Version is 2, so Migrate(3) runs. Any exception,
        /// including one from the migration, falls to the outer catch and triggers a full rebuild.
        /// </summary>
        public void CheckDBStatus()
        {
            try
            {
                try
                {
                    string fileString = GameController.setup.ReadPackageFile("db-version.ini");
                    DBVersion = Convert.ToInt32(fileString);
                }
                catch {
                }
                    
                // GetParameter returns 0 when the row or table is missing, so a database with no
                // Version migrates unless DBVersion is also 0.
                if (DBVersion != GetParameter(ParameterEnum.Version)) {
                    GameController.platform.ConsoleWrite("Mirating to " + DBVersion.ToString());
                    Migrate(DBVersion);
                } else {
                    GameController.platform.ConsoleWrite("DB OK!");
                }
            }

            catch (Exception)                
            {
                // The rebuild deletes the file, so every score and parameter is lost.
                InitDB();
            }

        }

        public void InitDB()
        {
            DBConnect(true);
            LoadCSV();
        }

        public static void Update<T>(T inObject) where T : class, new()
        {
            Instance.DB.Update(inObject);
        }

        /// <summary>
        /// Columns used: 1 main gender, 2 article, 3 main word, 4 translation gender, 5 translation
        /// word, 6 Img, 9 family.
        /// </summary>
        private void LoadCSV()
        {
            //read the data
            var filestring = GameController.setup.ReadPackageFile("db.csv"); 
            // Converts CRLF line endings to LF so a single split on '\n' handles both.
            var allLines = filestring.Replace("\r\n", "\n").Split('\n').ToList();
            // Reads at most the first 1001 lines and keeps only those with exactly ten
            // ';'-separated fields. Removing the first kept line drops the header, which leaves up
            // to 1000 data rows; the call throws if no line qualifies.
            var parsedLines = allLines.Take(1001).Where(q => q.Split(';').ToList().Count == 10).Select(q => q.Split(';').ToList()).ToList();
            parsedLines.RemoveAt(0);

            //create Language table
            DB.CreateTable<WelnozoLanguage>();

            // l1 becomes the language of main words and articles, and l2 the language of
            // translations.
            WelnozoLanguage l1 = new WelnozoLanguage();
            l1.Name = "Lëtzebuergesch";
            DB.Insert(l1);

            WelnozoLanguage l2 = new WelnozoLanguage();
            l2.Name = "Français";
            DB.Insert(l2);

            //create Gender table
            DB.CreateTable<WelnozoGender>();

            // Gender names come from both the main and the translation columns.
            var genderList = parsedLines.Select(q => q[1]).Union(parsedLines.Select(q => q[4])).Distinct().ToList();
            foreach (var g in genderList)
            {
                var gender = new WelnozoGender();
                gender.Name = g;
                DB.Insert(gender); 
            }

            // Rows are read back so that each gender carries its database Id, looked up by Name.
            var Genders = GetCollection<WelnozoGender>().ToDictionary(t => t.Name);

            //create families
            DB.CreateTable<WelnozoFamily>();

            var familyList = parsedLines.Select(q => q[9]).Distinct().ToList();
            foreach (var f in familyList)
            {
                var family = new WelnozoFamily();
                family.Name = f;
                DB.Insert(family);
            }

            var Families = GetCollection<WelnozoFamily>().ToDictionary(t => t.Name);

            //create articles
            DB.CreateTable<WelnozoArticleVariant>();

            // Distinct pairs of gender and article text, compared by value.
            var articleList = parsedLines.Select(q => new Tuple<string, string>(q[1], q[2])).Distinct().ToList();
            // Lookup is article text, then gender. Example: one article text used with two genders
            // gives two variants under one key.
            var articles = new Dictionary<string, Dictionary<WelnozoGender, WelnozoArticleVariant>>();
            foreach (var a in articleList)
            {
                var art = new WelnozoArticleVariant();
                art.Name = a.Item2;
                art.Gender = Genders[a.Item1];
                art.Language = l1;
                DB.Insert(art);
                // Insert writes the row first; UpdateWithChildren then stores the foreign keys for
                // Gender and Language.
                DB.UpdateWithChildren(art); 
                if (!articles.ContainsKey(art.Name))
                {
                    articles.Add(art.Name, new Dictionary<WelnozoGender, WelnozoArticleVariant>());
                }
                articles[art.Name].Add(art.Gender, art);
            }

            //highest number is 1000
            DB.CreateTable<WelnozoWord>();
            DB.CreateTable<WelnozoTranslate>();

            foreach (var l in parsedLines)
            {
                // These lookups succeed for every row because the dictionaries were built from the
                // same parsed lines.
                var mainGender = Genders[l[1]];
                var mainArticle = articles[l[2]][mainGender];
                var mainWord = new WelnozoWord();
                mainWord.Name = l[3];
                mainWord.Language = l1;
                mainWord.Article = mainArticle;
                mainWord.Gender = mainGender;
                DB.Insert(mainWord);
                DB.UpdateWithChildren(mainWord); 

                var translationGender = Genders[l[4]];
                // The translation word gets no article, only a language and a gender.
                var translationWord = new WelnozoWord();
                translationWord.Name = l[5];
                translationWord.Language = l2;
                translationWord.Gender = translationGender;
                DB.Insert(translationWord);
                DB.UpdateWithChildren(translationWord);


                var translate = new WelnozoTranslate();
                translate.Word = mainWord;
                translate.Translation = translationWord;
                translate.Family = Families[l[9]];
                translate.Img = l[6];
                DB.Insert(translate);
                DB.UpdateWithChildren(translate);
            }
        }

        /// <summary>
        /// Zeroes every integer parameter except Version, sets every CountOK to 0 with raw SQL,
        /// then reloads the game state from the cleared values.
        /// </summary>
        public void ResetScores()
        {
            var ps = DBController.GetCollection<WelnozoParameterInt>();
            foreach (var p in ps)
            {
                if (p.Id != (int)ParameterEnum.Version)
                {
                    p.Value = 0;
                    DB.Update(p);
                }
            }
            DBController.Instance.DB.Query<WelnozoTranslate>("update WelnozoTranslate set CountOK = 0");
            GameController.Instance.LoadGameState();
        }

        /// <summary>
        /// The table name is the type name. The method returns null when no row matches or the
        /// query fails.
        /// </summary>
        public static T GetObjectByID<T>(int inID) where T : class, new()
        {
            try
            {
                return Instance.DB.Query<T>("select * from " + typeof(T).Name + " where Id = ?", inID).FirstOrDefault();
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the table or row is missing, because First throws on an empty result.
        /// </summary>
        public static int GetParameter(ParameterEnum inType)
        {
            try
            {
                return Instance.DB.Query<WelnozoParameterInt>("select * from WelnozoParameterInt where Id = ?", (int)inType).First().Value;
            }
            catch
            {
                return 0;

            }
        }

        /// <summary>
        /// Works as an upsert. If the lookup throws, the table is created, a row with this Id is
        /// inserted, and the Update that follows sets its value.
        /// </summary>
        public static void SetParameter(ParameterEnum inType, int inValue)
        {
            WelnozoParameterInt parameter;
            try
            {
                parameter = Instance.DB.Query<WelnozoParameterInt>("select * from WelnozoParameterInt where Id = ?", (int)inType).First();
            }
            catch {
                Instance.DB.CreateTable<WelnozoParameterInt>();
                parameter = new WelnozoParameterInt();
                parameter.Id = (int)inType;
                Instance.DB.Insert(parameter);
            }
            parameter.Value = inValue;
            Instance.DB.Update(parameter);
        }

        /// <summary>
        /// Returns an empty list on any error, for example a table that does not exist yet.
        /// </summary>
        public static List<T> GetCollection<T>() where T : class, new()
        {
                
            try 
	        {	        
                string q = "select * from " + typeof(T).Name;
                return Instance.DB.Query<T>(q, string.Empty);
	        }
	        catch 
	        {
                return new List<T>();	
            }
        }

        /// <summary>
        /// inFilters is appended verbatim, so "where CountOK &gt; 0" gives "select * from
        /// WelnozoTranslate where CountOK &gt; 0".
        /// </summary>
        public static List<T> GetCollectionWithFilters<T>(string inFilters) where T : class, new()
        {

            try
            {
                string q = "select * from " + typeof(T).Name + " " + inFilters;
                return Instance.DB.Query<T>(q, string.Empty);
            }
            catch
            {
                return new List<T>();
            }
        }

        /// <summary>
        /// Counts by loading every matching row and taking the list's Count; returns 0 on error.
        /// </summary>
        public static int GetCountWithFilters<T>(string inFilters) where T : class, new()
        {

            try
            {
                string q = "select * from " + typeof(T).Name + " " + inFilters;
                return Instance.DB.Query<T>(q, string.Empty).Count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Fills the relationship properties of o from their foreign keys using the shared
        /// connection.
        /// </summary>
        public static void GetChildren<T>(T o) where T : new()
        {
            DBController.Instance.DB.GetChildren(o);
        }
        
    }
}
