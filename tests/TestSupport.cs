/*
 * Shared by the tests: points local application data at a temporary folder before any test runs
 * (FileIO and LicenseManager fix their folders on first use), names the collection of tests that
 * move the licence library's one root folder, and waits for a store to reach a state.
 */
using System.Runtime.CompilerServices;
using Redux;
using Xunit;

namespace Norvinia.Tests;

internal static class TestSupport
{
    [ModuleInitializer]
    internal static void UseTemporaryApplicationData()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("norvinia-data-").FullName);
    }

    public static TState WaitFor<TState>(IStore<TState> store, Func<TState, bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!condition(store.GetState()))
        {
            Assert.True(DateTime.UtcNow < deadline, "the store did not reach the expected state");
            Thread.Sleep(20);
        }
        return store.GetState();
    }
}

[CollectionDefinition(Name)]
public class LicenceRootCollection
{
    public const string Name = "Licence root";
}
