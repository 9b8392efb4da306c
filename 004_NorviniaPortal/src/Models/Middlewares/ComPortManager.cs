/*
 * Lists the serial devices that Windows reports through a WMI query on Win32_PnPEntity. It returns
 * a map from COM number to device name with the "(COMn)" suffix removed. The query runs on a
 * thread-pool task. Any error is logged, and whatever entries were collected before the error are
 * still returned.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NLog;

namespace NorviniaPortal.Models.Middlewares
{
    public class ComPortManager : IComPortManager
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public Task<Dictionary<uint, string>> GetComPortListAsync()
        {
            return Task.Run(() =>
            {
                var comPortList = new Dictionary<uint, string>();
                try
                {
                    // The LIKE filter is coarse. The regex below decides which entries are
                    // actually kept.
                    using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
                    {
                        using (var items = searcher.Get())
                        {
                            foreach (var item in items)
                            {
                                var name = item["Name"]?.ToString();
                                if (name == null)
                                {
                                    continue;
                                }
                                // For example, "USB Serial Device (COM3)" gives key 3. The Replace
                                // below then leaves "USB Serial Device" as the value.
                                var match = Regex.Match(name, @"\(COM(\d+)\)");
                                if (match.Success && uint.TryParse(match.Groups[1].Value, out var comNumber))
                                {
                                    // The indexer assignment means a repeated COM number replaces
                                    // the earlier entry rather than throwing.
                                    comPortList[comNumber] = Regex.Replace(name, @"\s*\(COM\d+\)", string.Empty);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown, so the returned dictionary is never
                    // null.
                    _logger.Error(e);
                }
                return comPortList;
            });
        }
    }
}
