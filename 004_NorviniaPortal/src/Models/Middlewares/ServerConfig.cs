/*
 * JSON shape of the server settings; every property is nullable, so keys missing from the JSON
 * stay null instead of taking default values.
 */
using System.Text.Json.Serialization;

namespace NorviniaPortal.Models.Middlewares;

public class ServerConfig
{
    [JsonPropertyName("httpPortNumber")]
    public uint? HttpPortNo { get; set; }

    [JsonPropertyName("freedPortNumber")]
    public uint? FreedPortNo { get; set; }

    /// <summary>
    /// Both the list and each port entry may be null.
    /// </summary>
    [JsonPropertyName("comPortNoList")]
    public List<uint?>? ComPortNoList { get; set; }

    [JsonPropertyName("isAutoStartupEnabled")]
    public bool? IsAutoStartupEnabled { get; set; }

    [JsonPropertyName("macAddress")]
    public string? NetworkAdapterMacAddress { get; set; }
}
