/*
 * Reads and writes the settings file, its exported copies and the files it is restored from.
 */
namespace NorviniaPortal.Models.Middlewares;

public interface IFileIO
{
    void SaveServerConfigToJson(ServerConfig serverConfig);

    void BackupServerConfigFile(ServerConfig serverConfig, string filePath);

    ServerConfig LoadServerConfigFromJson();

    ServerConfig LoadRestoreFileFromJson(string filePath);
}
