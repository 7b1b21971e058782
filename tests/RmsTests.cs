/*
 * Tests of RMSBusiness against a temporary tree. The setting file puts the application path, and
 * with it RMSCatalog.xml, in _root\app, while AAESConstants.AppPath points the repository at
 * _root\repo. Each test starts with View holding a.aatrep and b.atmx, and assertions read the
 * catalog file directly.
 */
using System;
using System.IO;
using System.Linq;
using TA.TAES.Common;
using TA.TAES.RMS.BL;
using Xunit;

// The application path lives in the one setting file beside the executable, so test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RmsTests : IDisposable
{
    readonly string _root = Path.Combine(Path.GetTempPath(), "tarms" + Guid.NewGuid().ToString("N"));
    readonly RMSBusiness _rms = new RMSBusiness();
    readonly string _view;

    public RmsTests()
    {
        Directory.CreateDirectory(Path.Combine(_root, "app"));
        new ConfigurationSettings().SetConfigSetting(Routines.GetSettingFilePath(), new ConfigSection { Name = AAESConstants.ST_CURR_APP_PATH, Value = Path.Combine(_root, "app") });
        AAESConstants.AppPath = Path.Combine(_root, "repo");
        _view = Put("View", "a.aatrep", "b.atmx");
    }

    public void Dispose()
    {
        File.Delete(Routines.GetSettingFilePath());
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// The same path that CatalogPath builds from the application path.
    /// </summary>
    string Catalog { get { return Path.Combine(Path.Combine(_root, "app"), "RMSCatalog.xml"); } }

    string Product { get { return Path.Combine(Path.Combine(AAESConstants.AppPath, "Schemes"), AAESConstants.PRODUCT_SUBDIR); } }

    /// <summary>
    /// Creates the folder under the product root and writes each named file with its own name as
    /// content. An empty folder name puts the files in the product root itself.
    /// </summary>
    string Put(string folder, params string[] names)
    {
        string path = Path.Combine(Product, folder);
        Directory.CreateDirectory(path);
        foreach (string name in names) File.WriteAllText(Path.Combine(path, name), name);
        return path;
    }

    [Fact]
    public void ListsTheFilesPutInAFolderWithTheirTypes()
    {
        // The file in View\Sub is not listed, because the listing scans only the top folder and
        // keeps entries whose path equals it.
        Put(Path.Combine("View", "Sub"), "c.acfgdef");
        var result = _rms.ListRMSFiles(_view);
        Assert.True(result.IsSuccess);
        // The names are sorted because disk order is not fixed. .aatrep maps to Report, and an
        // unknown extension maps to itself without the dot.
        Assert.Equal(new[] { "a.aatrep:Report", "b.atmx:atmx" }, result.Value.RMSFiles.Select(f => f.TaskFileName + ":" + f.Type).OrderBy(s => s));
        Assert.All(result.Value.RMSFiles, f => Assert.Equal(_view, f.TaskFilePath));
    }

    [Fact]
    public void DeleteRemovesFileAndEntryAndASecondDeleteFails()
    {
        // Listing first puts the files into the catalog with ids.
        int id = _rms.ListRMSFiles(_view).Value.RMSFiles.Single(f => f.TaskFileName == "a.aatrep").Id;
        // DeleteFile joins AppPath with the relative folder, so AppPath and its separator are cut
        // from the full path.
        string relative = _view.Substring(AAESConstants.AppPath.Length + 1);

        Assert.True(_rms.DeleteFile("a.aatrep", relative, id, "m", AAESConstants.SERVERADMIN, false).IsSuccess);
        // An id of 0 makes the delete match the entry by name and folder instead.
        Assert.True(_rms.DeleteFile("b.atmx", relative, 0, "m", AAESConstants.SERVERADMIN, false).IsSuccess);
        Assert.False(File.Exists(Path.Combine(_view, "a.aatrep")));
        Assert.DoesNotContain("a.aatrep", File.ReadAllText(Catalog));
        Assert.DoesNotContain("b.atmx", File.ReadAllText(Catalog));

        // The file is already gone, so the call returns a does-not-exist message.
        var again = _rms.DeleteFile("a.aatrep", relative, id, "m", AAESConstants.SERVERADMIN, false);
        Assert.False(again.IsSuccess);
        Assert.False(string.IsNullOrEmpty(again.ResultMessage));
    }

    [Fact]
    public void TotalCountsTheFilesOfTheWholeTree()
    {
        Put("", "root.acfgdoc");
        Put(Path.Combine("TestSteps", "Deep"), "d.aatstructrep");
        // Two files in View, one in the root and one two levels down give 4.
        Assert.Equal(4, _rms.GetTotalFilesInRms());
    }

    [Fact]
    public void RenamingTheApplicationPathRewritesTheEntries()
    {
        _rms.ListRMSFiles(_view);
        string moved = Path.Combine(_root, "moved");
        // Every entry path starts with AppPath. For example,
        // _root\repo\Schemes\PRODUCT_SUBDIR\View becomes _root\moved\Schemes\PRODUCT_SUBDIR\View.
        Assert.True(_rms.RenameApplicationPathinRepository(AAESConstants.AppPath, moved).IsSuccess);
        string text = File.ReadAllText(Catalog);
        Assert.DoesNotContain(AAESConstants.AppPath, text);
        Assert.Contains(Path.Combine(moved, "Schemes"), text);
    }
}
