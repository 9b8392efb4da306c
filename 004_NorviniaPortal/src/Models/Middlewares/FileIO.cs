/*
 * Stores the server settings as JSON, using default serializer options, in a fixed folder under
 * local application data. Save and backup pass an IOException or UnauthorizedAccessException on to
 * the caller, so FileMiddleware can show a dialog. Other exceptions from those two methods are
 * logged and swallowed. The load methods return null when the file is missing or does not parse.
 */
using System;
using System.IO;
using System.Text.Json;
using NLog;

namespace NorviniaPortal.Models.Middlewares
{
    public class FileIO : IFileIO
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fabrikam", @"MultiCameraOrchestrationCore");
        private readonly string _serverConfigFileName = @"ServerConfig.json";
        private readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions();

        public static FileIO Instance { get; } = new();

        private FileIO()
        {
            // prevent instantiation outside of the Instance property
        }
        
        /// <summary>
        /// Only an IOException or UnauthorizedAccessException, which WriteStringFile rethrows,
        /// reaches the caller. Serialization errors are logged here and look like success to the
        /// caller.
        /// </summary>
        public void SaveServerConfigToJson(ServerConfig serverConfig)
        {
            try
            {
                WriteStringFile(_directoryPath, Path.Combine(_directoryPath, _serverConfigFileName), JsonSerializer.Serialize(serverConfig, _jsonOptions));
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                Logger.Error(e, $"Save server setting json IO error: {e.Message}");
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Save server setting json error: {e.Message}");
            }
        }

        /// <summary>
        /// Path.Combine returns filePath itself when it is rooted, so an absolute path is written
        /// as given. A relative path lands in the settings folder. Either way, only the settings
        /// folder is created.
        /// </summary>
        public void BackupServerConfigFile(ServerConfig serverConfig, string filePath)
        {
            try
            {
                WriteStringFile(_directoryPath, Path.Combine(_directoryPath, filePath), JsonSerializer.Serialize(serverConfig, _jsonOptions));
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                Logger.Error(e, $"Backup server setting json IO error: {e.Message}");
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Backup server setting json error: {e.Message}");
            }
        }

        /// <summary>
        /// A missing file or invalid JSON gives null. Read errors from ReadStringFile, such as a
        /// locked file, are not caught here and propagate to the caller.
        /// </summary>
        public ServerConfig LoadServerConfigFromJson()
        {
            var jsonString = ReadStringFile(Path.Combine(_directoryPath, _serverConfigFileName));
            if (jsonString != null)
            {
                try
                {
                    return JsonSerializer.Deserialize<ServerConfig>(jsonString, _jsonOptions);
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"Load system information json error: {e.Message}");
                }
            }
            else
            {
                Logger.Info("Not exist system information json");
            }

            return null;
        }

        /// <summary>
        /// The path is used as given and is not combined with the settings folder.
        /// </summary>
        public ServerConfig LoadRestoreFileFromJson(string filePath)
        {
            var jsonString = ReadStringFile(filePath);
            if (jsonString != null)
            {
                try
                {
                    return JsonSerializer.Deserialize<ServerConfig>(jsonString, _jsonOptions);
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"Load restore file error: {e.Message}");
                }
            }
            else
            {
                Logger.Info("Not exist restore file");
            }
            return null;
        }

        private static void CreateSettingFileDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. WriteLine adds a newline after the JSON.
        /// </summary>
        private static void WriteStringFile(string outputDirectoryPath, string outputFilePath, string outputItem)
        {
            Logger.Info($"Write file: {outputDirectoryPath}, {outputFilePath}");
            CreateSettingFileDirectory(outputDirectoryPath);
            try
            {
                using (var fileStream = new FileStream(outputFilePath, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine(outputItem);
                    }
                }
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                Logger.Error(e, outputFilePath);
                throw;
            }
        }

        /// <summary>
        /// Returns null only when the file does not exist. An empty file returns an empty string,
        /// which then fails to deserialize and makes the callers return null.
        /// </summary>
        private static string ReadStringFile(string inputPath)
        {
            Logger.Info($"Read file: {inputPath}");
            if (File.Exists(inputPath))
            {
                using (var streamReader = new StreamReader(inputPath))
                {
                    return streamReader.ReadToEnd();
                }
            }
            return null;
        }
    }
}
