/*
 * Keeps the on-disk layout of the licence manager under one root folder. It creates the
 * sub-folders, app info files and trial licences, copies installed licences into license/app_N and
 * copies new licence files into storage/queue. It also keeps the processed status JSON, the list
 * of used EIDs and the unified status cache. Every path is built from the root set by
 * SetRootFolderPath, so that call must come before any other. Queued .lic files are read through
 * LicenseMgrWrapper and LicenseInfoXmlParser to pick one file, to sum their days and to collect
 * their EIDs. Most I/O failures are rethrown as an IOException with a fixed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LicenseMgrSharp
{
    internal class LicenseSettingManager
    {
        /// <summary>
        /// Base of every path in this class; set only by SetRootFolderPath.
        /// </summary>
        private static string _rootFolderPath = string.Empty;

        /// <summary>
        /// Trial licence paths for app_1 (Lite) and app_2 (Full), recomputed on every
        /// SetRootFolderPath call and returned by GetTrialLicensePath.
        /// </summary>
        private static string _trialLicensePathApp1 = string.Empty;

        private static string _trialLicensePathApp2 = string.Empty;

        /// <summary>
        /// Used only for the unified status cache: camelCase property names, indented output, enums
        /// written as camelCase strings (integer values still accepted when reading) and dates
        /// handled by CustomDateConverter.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true,
            Converters =
            {
                new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true),
                new CustomDateConverter()
            }
        };

        /// <summary>
        /// Must run before any other member, because every path here is built from the root;
        /// calling it again moves all later reads and writes to the new root.
        /// </summary>
        public static void SetRootFolderPath(string rootFolderPath)
        {
            _rootFolderPath = rootFolderPath;
            _trialLicensePathApp1 = Path.Combine(_rootFolderPath, "trial", "app_1", "lservrc");
            _trialLicensePathApp2 = Path.Combine(_rootFolderPath, "trial", "app_2", "lservrc");
        }

        /// <summary>
        /// セッティングファイル作成
        /// </summary>
        public static void CreateSettingFiles()
        { 
            try
            {
                // Order matters: File.WriteAllText and File.Copy do not create directories, so the
                // folders must exist before the app info files and trial licences are written into
                // them.
                CreateFolders();
                CreateAppInfo();
                CopyTrialLicense();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// フォルダ作成
        /// </summary>
        public static void CreateFolders()
        {
            try
            {
                // Existing folders are left as they are, so the method can run again on a root
                // that is already set up.
                foreach (var folder in SettingConstants.SubFolders)
                {
                    var folderPath = Path.Combine(_rootFolderPath, folder);
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                        Console.WriteLine($"フォルダを作成しました: {folderPath}");
                    }
                    else
                    {
                        Console.WriteLine($"既にフォルダは存在します: {folderPath}");
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including an unusable root path, surfaces as this one IOException.
                throw new IOException("Failed to create setting files.");
            }
        }

        /// <summary>
        /// アプリケーション設定ファイル作成
        /// </summary>
        public static void CreateAppInfo()
        {
            try
            {
                // Entry i of AppInfos goes to apps/app_{i+1}/app.info, so the first entry lands in
                // app_1; existing files are overwritten.
                for (int i = 0; i < SettingConstants.AppInfos.Count; i++)
                {
                    var appInfoPath = Path.Combine(_rootFolderPath, "apps", $"app_{i + 1}", "app.info");
                    File.WriteAllText(appInfoPath, SettingConstants.AppInfos[i]);
                }
            }
            catch (Exception)
            {
                throw new IOException("Failed to create setting files.");
            }
        }

        /// <summary>
        /// アプリケーションにオフライントライアルライセンスファイル配置
        /// </summary>
        public static void CopyTrialLicense()
        {
            try
            {
                // Source trial licences sit beside the executable under trial/app_N; the copies
                // overwrite what is already under the root, so running this again resets the trial
                // files.
                var trialDirPath = Path.Combine(AppContext.BaseDirectory, "trial");

                var licenseFilePath1 = Path.Combine(trialDirPath, "app_1", "lservrc");
                var destFilePath1 = Path.Combine(_rootFolderPath, "trial", "app_1", "lservrc");
                File.Copy(licenseFilePath1, destFilePath1, true);

                var licenseFilePath2 = Path.Combine(trialDirPath, "app_2", "lservrc");
                var destFilePath2 = Path.Combine(_rootFolderPath, "trial", "app_2", "lservrc");
                File.Copy(licenseFilePath2, destFilePath2, true);
            }
            catch (Exception)
            {
                throw new IOException("Failed to create setting files.");
            }
        }


        /// <summary>
        /// ライセンスファイルコピー
        /// </summary>
        /// <param name="srcFilePath"></param>
        /// <param name="appId"></param>
        public static void CopyLicenseFile(string srcFilePath,int appId)
        {
            try
            {
                // A missing source is caught below and reported as the same IOException as a
                // failed copy.
                if (!File.Exists(srcFilePath))
                {
                    throw new FileNotFoundException("File Not Found error.");
                }

                // appId picks the folder: 1 for Lite and 2 for Full, as ConvertLicenseTypeToAppId
                // maps them. The folder is created if absent, and any licence file already there
                // is overwritten.
                var dirPath = Path.Combine(_rootFolderPath, "license", $"app_{appId}");
                var destFilePath = Path.Combine(dirPath, "lservrc");
                if (!string.IsNullOrEmpty(dirPath))
                {
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                }
                File.Copy(srcFilePath, destFilePath, true);
            }
            catch (Exception)
            {
                throw new IOException("Failed to Copy license file.");
            }
        }

        /// <summary>
        /// ライセンスファイルの削除
        /// </summary>
        public static void DeleteCurrentLicense()
        {
            try
            {
                // Removes the installed licences of both editions only; queued files, the
                // processed status and the used EIDs are kept, unlike in DeleteAllLicenses.
                var filePath = Path.Combine(_rootFolderPath, "license", "app_1", "lservrc");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                filePath = Path.Combine(_rootFolderPath, "license", "app_2", "lservrc");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
                throw new IOException("Failed to delete license files.");
            }
        }

        /// <summary>
        /// ライセンスファイルの削除（全部）
        /// </summary>
        public static void DeleteAllLicenses()
        {
            try
            {
                var filePath = Path.Combine(_rootFolderPath, "license", "app_1", "lservrc");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                filePath = Path.Combine(_rootFolderPath, "license", "app_2", "lservrc");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // Besides both installed licences, clears the processed status JSON and every file
                // in the queue folder, whatever its extension; processed_eid.json is not touched,
                // so EIDs already used stay recorded.
                filePath = Path.Combine(_rootFolderPath,"storage","processed", "system_license_json");
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                var queueDir = Path.Combine(_rootFolderPath, "storage", "queue");
                // Directory.GetFiles throws when the queue folder is missing, and that ends as the
                // IOException below.
                var queueFiles = Directory.GetFiles(queueDir);
                foreach (var filePath1 in queueFiles)
                {
                    File.Delete(filePath1);
                }
            }
            catch (Exception)
            {
                throw new IOException("Failed to delete license files.");
            }
        }


        /// <summary>
        /// ファイルの削除
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                // A path that does not exist is not an error; only a failing delete throws.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                throw new IOException("Failed to delete files.");
            }
        }

        /// <summary>
        /// ライセンスリクエストファイルをコピー
        /// </summary>
        /// <param name="destFilePath"></param>
        public static void CopyRequestFile(string destFilePath)
        {
            try
            {
                // The request is always read from request/request.json under the root; the
                // destination is overwritten if present, and a missing source ends as the
                // IOException below.
                var filePath = Path.Combine(_rootFolderPath, "request", "request.json");
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("File Not Found error.");
                }
                File.Copy(filePath, destFilePath, true);
            }
            catch (Exception)
            {
                throw new IOException("Failed to Copy request file.");
            }
        }

        /// <summary>
        /// 機能タイプからアプリケーションIDに変換
        /// </summary>
        /// <param name="type">機能タイプ</param>
        /// <returns>アプリケーションID</returns>
        /// <exception cref="Exception">機能タイプ不正</exception>
        public static int ConvertLicenseTypeToAppId(FeatureType type)
        {     
            // Lite maps to 1 and Full to 2, the N in the app_N folder names; None or any other
            // value throws.
            return type switch
            {
                FeatureType.Lite => 1,
                FeatureType.Full => 2,
                _ => throw new Exception("Invalid LicenseType."),
            };
        }

        public static string GetTrialLicensePath(FeatureType type)
        {
            // Returns the path cached by SetRootFolderPath; the file's existence is not checked.
            string path = type switch
            {
                FeatureType.Lite => _trialLicensePathApp1,
                FeatureType.Full => _trialLicensePathApp2,
                _ => throw new Exception("Invalid LicenseType."),
            };

            return path;
        }

        /// <summary>
        /// ストレージのキューにある一番トライアル日数の大きいライセンスファイルのパスを取得
        /// </summary>
        /// <returns>ファイルパス</returns>
        public static string GetQueueLicenseFilePath()
        {
            // Only *.lic files in storage/queue are considered; the result is null when the queue
            // holds none or none can be parsed, and a missing queue folder throws.
            var queueDir = Path.Combine(_rootFolderPath, "storage", "queue");
            var licFiles = Directory.GetFiles(queueDir, "*.lic");

            return GetMaxTrialDayLicenseFilePath(licFiles);
        }

        /// <summary>
        /// トライアル日数比較処理
        /// トライアル日数の大きいライセンスファイルのパスを返す
        /// </summary>
        /// <param name="licFiles">ライセンスファイルパスリスト</param>
        /// <returns>ライセンスファイルパス</returns>
        public static string? GetMaxTrialDayLicenseFilePath(string[] licFiles)
        {
            if (licFiles == null || licFiles.Length == 0)
            {
                return null;
            }

            // Starts below any possible count, so the first file that parses always becomes the
            // candidate.
            int maxTrialDays = int.MinValue;
            string? maxTrialDayLicFile = null;

            foreach (var licFile in licFiles)
            {
                try
                {
                    var info = new StringBuilder(4096);
                    // The wrapper fills info with up to 4096 characters of license info; a return
                    // other than 0 skips the file, as does any exception caught below.
                    if (LicenseMgrWrapper.sntl_wrapper_parse_license_file(licFile, info, 4096) == 0)
                    {
                        int days = LicenseInfoXmlParser.GetTrialDays(info.ToString());
                        // A file whose trial days come back as -1 is returned at once, ahead of
                        // every other file, even ones already compared.
                        if (days == -1)
                        {
                            return licFile;
                        }
                        // Strict comparison keeps the first file on a tie; e.g. files with 30, 90
                        // and 90 days return the first 90-day file.
                        if (days > maxTrialDays)
                        {
                            maxTrialDays = days;
                            maxTrialDayLicFile = licFile;
                        }
                    }
                }
                catch //解析に失敗したファイルは無視する
                {

                }
            }

            return maxTrialDayLicFile;
        }

        /// <summary>
        /// キュー内ライセンスの合計トライアル日数取得
        /// </summary>
        /// <returns>合計トライアル日数</returns>
        public static int GetQueueLicenseDuration()
        {
            // Adds the trial days of every queued .lic file that parses; e.g. files of 30 and 60
            // days plus one unreadable file give 90. An empty queue gives 0, and a missing queue
            // folder throws from Directory.GetFiles.
            var queueDir = Path.Combine(_rootFolderPath, "storage", "queue");
            var licFiles = Directory.GetFiles(queueDir, "*.lic");

            if (licFiles == null || licFiles.Length == 0)
            {
                return 0;
            }

            int allDays = 0;

            foreach (var licFile in licFiles)
            {
                try
                {
                    var info = new StringBuilder(4096);
                    if (LicenseMgrWrapper.sntl_wrapper_parse_license_file(licFile, info, 4096) == 0)
                    {
                        var days = LicenseInfoXmlParser.GetTrialDays(info.ToString());
                        allDays += days;
                    }
                }
                catch //解析に失敗したファイルは無視する
                {

                }
            }

            return allDays;
        }

        /// <summary>
        /// 現在のSystemStatusのJsonファイルを更新
        /// </summary>
        /// <param name="currentStatus">認識したライセンスのステータス</param>
        public static void UpdateProcessedSystemStatusJson(SystemLicenseStatus currentStatus)
        {
            // When no processed status exists yet, the cache copy is taken unchanged; only an
            // existing processed file gets its endDate rewritten from currentStatus, so the end
            // date is not applied on the first call.
            var srcFilePath = Path.Combine(_rootFolderPath, "storage", "processed", "system_license_json");  

            try
            {
                if (!File.Exists(srcFilePath))
                {
                    string getSystemStatusCache = Path.Combine(_rootFolderPath, "cache", "system_license_json");
                    if (!File.Exists(getSystemStatusCache))
                    {
                        throw new FileNotFoundException("File Not Found error.");
                    }
                    File.Copy(getSystemStatusCache, srcFilePath, true);
                }
                else
                {
                    var json = File.ReadAllText(srcFilePath, Encoding.UTF8);
                    // UpdateEndDateInJson re-serialises the whole file as a flat string map, and a
                    // null LicenseEndDate is written as an empty string.
                    var result = LicenseStatusJsonParser.UpdateEndDateInJson(json, currentStatus.LicenseEndDate);
                    File.WriteAllText(srcFilePath, result, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                throw new IOException("Failed to Copy LicenseJson file.");
            }
        }

        /// <summary>
        /// 現在のSystemStatusのJsonをコピー
        /// </summary>
        public static void CopyProcessedSystemStatusJson()
        {
            // Same seeding step as UpdateProcessedSystemStatusJson with no update: an existing
            // processed file is left untouched; otherwise the cache copy becomes it.
            var srcFilePath = Path.Combine(_rootFolderPath, "storage", "processed", "system_license_json");

            try
            {
                if (!File.Exists(srcFilePath))
                {
                    string getSystemStatusCache = Path.Combine(_rootFolderPath, "cache", "system_license_json");
                    if (!File.Exists(getSystemStatusCache))
                    {
                        throw new FileNotFoundException("File Not Found error.");
                    }
                    File.Copy(getSystemStatusCache, srcFilePath, true);
                }
            }
            catch (Exception)
            {
                throw new IOException("Failed to Copy LicenseJson file.");
            }
        }

        /// <summary>
        /// アップデートされたライセンスのステータスを取得
        /// </summary>
        /// <returns></returns>
        public static SystemLicenseStatus GetProcessedSystemStatus()
        {
            var srcFilePath = Path.Combine(_rootFolderPath, "storage", "processed", "system_license_json");
            // A missing file yields the empty status with FeatureType None; content that cannot be
            // read also ends as the empty status inside the parser.
            if (!File.Exists(srcFilePath))
            {
                return LicenseStatusHelper.CreateEmptySystemStatus();
            }
            var json = File.ReadAllText(srcFilePath);
            return LicenseStatusJsonParser.GetSystemLicenseStatus(json);
        }

        /// <summary>
        /// The status JSON that the licence runtime writes for the licence it recognises; a missing
        /// file yields the empty status, like GetProcessedSystemStatus.
        /// </summary>
        public static SystemLicenseStatus GetCurrentSystemStatus()
        {
            var srcFilePath = Path.Combine(_rootFolderPath, "cache", "system_license_json");
            if (!File.Exists(srcFilePath))
            {
                return LicenseStatusHelper.CreateEmptySystemStatus();
            }
            return LicenseStatusJsonParser.GetSystemLicenseStatus(File.ReadAllText(srcFilePath));
        }

        /// <summary>
        /// ライセンスのキューフォルダへのコピー
        /// </summary>
        /// <param name="paths"></param>
        public static void CopyLicenseToQueueFolder(string[] paths)
        {
            var destDir = Path.Combine(_rootFolderPath, "storage", "queue");

            // A null or empty array throws FileNotFoundException directly, not wrapped in
            // IOException, because this check sits outside any try.
            if (paths == null || paths.Length == 0)
            {
                throw new FileNotFoundException("File Not Found error.");
            }

            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            foreach (var file in paths)
            {
                // Blank or missing paths are skipped silently. Files keep their names, so a queued
                // file with the same name is overwritten, and within one call the later path wins.
                if (!string.IsNullOrWhiteSpace(file) && File.Exists(file))
                {
                    var fileName = Path.GetFileName(file);
                    var destFile = Path.Combine(destDir, fileName);

                    try
                    {
                        File.Copy(file, destFile, true);             
                    }
                    catch (Exception)
                    {
                        // The first failing copy stops the loop; files already copied stay in the
                        // queue.
                        throw new IOException("License Install error.");
                    }
                }
            }
        }

        /// <summary>
        /// 現在のライセンスのEID取得
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentLicenseEid()
        {
            var licFiles = new List<string>();
            // Checks app_1 before app_2 and returns the first non-empty EID, so with both
            // installed the Lite licence's EID is returned; an empty string means no readable
            // licence.
            var licFile = Path.Combine(_rootFolderPath, "license", "app_1", "lservrc");
            if (File.Exists(licFile))
            {
                licFiles.Add(licFile);
            }
            licFile = Path.Combine(_rootFolderPath, "license", "app_2", "lservrc");
            if (File.Exists(licFile))
            {
                licFiles.Add(licFile);
            }

            foreach (var file in licFiles)
            {
                try
                {
                    string eid = GetLicenseEid(file);
                    if (!string.IsNullOrEmpty(eid))
                    {
                        return eid;
                    }
                }
                catch //例外処理外に投げるとプログラムが停止する
                {

                }
            }
            return string.Empty;
        }

        /// <summary>
        /// ライセンスステータスのキャッシュ作成
        /// ファイルロック込み
        /// </summary>
        /// <param name="licenseStatus"></param>
        public static void CreateLicenseStatusCache(LicenseStatus licenseStatus)
        {
            try
            {
                var path = Path.Combine(_rootFolderPath, "cache", "unified_license.json");
                // The cache is fully rewritten on each call using Options, so enum and date
                // formats follow that field.
                var jsonString = JsonSerializer.Serialize(licenseStatus, Options);
                WriteJsonWithLock(path, jsonString);
            }
            catch
            {
                throw new IOException("unified_license.json create error.");
            }
        }

        /// <summary>
        /// 処理済みのEIDをprocessed_eidファイルに書き込む
        /// </summary>
        /// <param name="eId"></param>
        public static void WriteProcessedEid(string eId)
        {
            // Keeps a JSON array of every EID already processed; GetProcessedEidList reads this
            // file back.
            var filePath = Path.Combine(_rootFolderPath, "storage", "processed", "processed_eid.json");

            HashSet<string> readtext;
            // A missing or zero-length file starts an empty set. There is no try here, so
            // malformed JSON or a missing processed folder throws the original exception.
            if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
            {
                readtext = new HashSet<string>();
            }
            else
            {
                var jsonTxt = File.ReadAllText(filePath, Encoding.UTF8);
                // Jsonを文字列リストに変換しHashSetにキャスト
                readtext = new HashSet<string>(JsonSerializer.Deserialize<List<string>>(jsonTxt) ?? new ());
            }

            // 処理済みEIDを追加
            readtext.Add(eId);

            // Loading into a HashSet drops repeats, so writing the same EID twice leaves a single
            // entry.
            string json = JsonSerializer.Serialize(readtext.ToList(), new JsonSerializerOptions
            {
                WriteIndented = true
            });

            File.WriteAllText(filePath, json, Encoding.UTF8);
        }

        /// <summary>
        /// キュー内のライセンスのEID取得
        /// </summary>
        /// <returns></returns>
        public static List<string> GetQueueLicensesEidList()
        {
            // EIDのリスト
            var eidList = new List<string>();

            // ライセンスファイルのリスト
            var queueDir = Path.Combine(_rootFolderPath, "storage", "queue");
            // Files that fail to parse and files without an EID are left out, so the list can be
            // shorter than the number of .lic files.
            var licFiles = Directory.GetFiles(queueDir, "*.lic");

            if (licFiles == null || licFiles.Length == 0)
            {
                return eidList;
            }

            foreach (var licFile in licFiles)
            {
                try
                {
                    string eid = GetLicenseEid(licFile);
                    if (!string.IsNullOrEmpty(eid))
                    {
                        eidList.Add(eid);
                    }
                }
                catch //例外処理外に投げるとプログラムが停止する
                {

                }
            }
            return eidList;
        }

        /// <summary>
        /// 処理済みのEIDをprocessed_eidファイルから取得
        /// </summary>
        /// <returns></returns>
        public static List<string> GetProcessedEidList()
        {
            List<string> eidList = new ();
            var filePath = Path.Combine(_rootFolderPath, "storage", "processed", "processed_eid.json");
            // A missing or empty file gives an empty list, and a JSON null literal also becomes an
            // empty list through the ?? fallback.
            if (!File.Exists(filePath) || new FileInfo(filePath).Length == 0)
            {
                eidList = new ();
            }
            else
            {
                var jsonTxt = File.ReadAllText(filePath, Encoding.UTF8);
                // Jsonを文字列リストに変換
                eidList = JsonSerializer.Deserialize<List<string>>(jsonTxt) ?? new();
            }
            return eidList;
        }

        /// <summary>
        /// ライセンスファイルのEIDを取得
        /// </summary>
        /// <param name="licFile"></param>
        /// <returns></returns>
        private static string GetLicenseEid(string licFile)
        {
            try
            {
                var info = new StringBuilder(4096);
                // Uses the same 4096-character buffer as the queue scans; any non-zero result or
                // parsing exception gives an empty string, so callers treat a bad file as having
                // no EID.
                var result = LicenseMgrWrapper.sntl_wrapper_parse_license_file(licFile, info, 4096);
                if (result == 0)
                {
                    var parseResult = LicenseInfoXmlParser.GetLicenseParseResult(info.ToString());
                    return parseResult.Eid;
                }
                return string.Empty;
            }
            catch
            {
                // ライセンスファイル解析失敗したら、空文字返す
                return string.Empty;
            }
        }

        /// <summary>
        /// ロック込みのjsonファイル作成
        /// </summary>
        /// <param name="path"></param>
        /// <param name="json"></param>
        private static void WriteJsonWithLock(string path, string json)
        {
            // OpenOrCreate keeps the old content until the lock is held, and only then is it
            // truncated; FileShare.Read lets other handles open the file for reading only while
            // this stream is open.
            using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
            {
                try
                {
                    // Locking from offset 0 over long.MaxValue bytes covers the file whatever its
                    // current or later length.
                    stream.Lock(0, long.MaxValue); // ファイル全体をロック
                    stream.SetLength(0); // 中身を空にリセット
                    byte[] bytes = Encoding.UTF8.GetBytes(json);
                    stream.Write(bytes, 0, bytes.Length);
                    // Flush(true) pushes the bytes through to disk before the lock is released.
                    stream.Flush(true);
                }
                finally
                {
                    try
                    {
                        stream.Unlock(0, long.MaxValue);
                    }
                    catch
                    {
                        // Unlock failure is not critical for cache file operations
                        // The lock will be released when the FileStream is disposed
                    }
                }
            }
        }
    }
}
