/*
 * Tests of the application path move, the config setting file and the log. Each test gets a
 * temporary folder for its old and new trees, and ApplicationPathMethods is driven step by step
 * through its static OldApplicationPath and NewApplicationPath. Each step returns an empty string
 * on success or a message otherwise. Dispose removes the setting file, which all tests share.
 */
using System;
using System.IO;
using TA.TAES.Common;
using Xunit;

public class CommonTests : IDisposable
{
    readonly string _root = Path.Combine(Path.GetTempPath(), "tacommon" + Guid.NewGuid().ToString("N"));
    readonly ConfigurationSettings _config = new ConfigurationSettings();

    public CommonTests() { Directory.CreateDirectory(_root); }

    public void Dispose()
    {
        File.Delete(Routines.GetSettingFilePath());
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// Builds a small tree with a.xml at the top and b.xml in Logs, so that the copy and verify
    /// steps have a nested file to handle.
    /// </summary>
    string Tree(string name)
    {
        string path = Path.Combine(_root, name);
        Directory.CreateDirectory(Path.Combine(path, "Logs"));
        File.WriteAllText(Path.Combine(path, "a.xml"), "a");
        File.WriteAllText(Path.Combine(Path.Combine(path, "Logs"), "b.xml"), "b");
        return path;
    }

    [Fact]
    public void MovesTheTreeAndDeletesTheOldFolderAtTheNextStart()
    {
        // The paths are static, so every instance and the static DeleteOldPath see the same pair.
        ApplicationPathMethods.OldApplicationPath = Tree("old");
        ApplicationPathMethods.NewApplicationPath = Path.Combine(_root, "new");
        var methods = new ApplicationPathMethods();

        // The steps run in the order a move needs: validate the new path, create it, check access,
        // copy, verify the copy, then write the setting file.
        Assert.Equal("", methods.ValidatePath());
        Assert.Equal("", methods.CreateApplicationFolder(ApplicationPathMethods.NewApplicationPath));
        Assert.Equal("", methods.CheckAccessOfApplicationPath());
        Assert.Equal("", methods.TransferFiles());
        Assert.Equal("", methods.VerifyTransferFiles());
        Assert.Equal("", methods.UpdateSettingFile(true));
        Assert.Equal("b", File.ReadAllText(Path.Combine(Path.Combine(_root, "new"), Path.Combine("Logs", "b.xml"))));

        string file = Routines.GetSettingFilePath();
        Assert.Equal(Path.Combine(_root, "new"), Routines.GetApplicationPath());
        // UpdateSettingFile(true) makes the new path current, keeps the old one as the previous
        // path and sets the restart flag to "True".
        Assert.Equal(Path.Combine(_root, "old"), _config.GetConfigSetting(file, AAESConstants.ST_PREV_APP_PATH));
        Assert.Equal("True", _config.GetConfigSetting(file, AAESConstants.ST_RESTATURING_APP_AGAIN));

        // At the next start the old folder is removed, the new one stays, and the previous path
        // setting is reset to VALUE_NA.
        ApplicationPathMethods.DeleteOldPath();
        Assert.False(Directory.Exists(Path.Combine(_root, "old")));
        Assert.True(Directory.Exists(Path.Combine(_root, "new")));
        Assert.Equal(AAESConstants.VALUE_NA, _config.GetConfigSetting(file, AAESConstants.ST_PREV_APP_PATH));
    }

    [Fact]
    public void ValidatePathRefusesEmptyAndExistingFolders()
    {
        var methods = new ApplicationPathMethods();
        ApplicationPathMethods.NewApplicationPath = "";
        // An empty path, a folder that already exists and a drive root are each refused with a
        // message.
        Assert.Equal(AAESConstants.MsgEnterValidLocation, methods.ValidatePath());
        ApplicationPathMethods.NewApplicationPath = _root;
        Assert.StartsWith(AAESConstants.MsgAlreadyExistsXTryAnotherLocation, methods.ValidatePath());
        ApplicationPathMethods.NewApplicationPath = Path.GetPathRoot(_root);
        Assert.NotEqual("", methods.ValidatePath());
    }

    [Fact]
    public void VerifyTransferFilesReportsAMissingFile()
    {
        ApplicationPathMethods.OldApplicationPath = Tree("old");
        ApplicationPathMethods.NewApplicationPath = Tree("new");
        // Both trees exist, but the new one lacks Logs\b.xml, so the verify step must report
        // uncopied files.
        File.Delete(Path.Combine(Path.Combine(_root, "new"), Path.Combine("Logs", "b.xml")));
        Assert.Equal(AAESConstants.MsgSomeFilesAreNotCopiedTryAgain, new ApplicationPathMethods().VerifyTransferFiles());
    }

    [Fact]
    public void TransferFilesReportsAFileInASubfolderThatFailsToCopy()
    {
        ApplicationPathMethods.OldApplicationPath = Tree("old");
        ApplicationPathMethods.NewApplicationPath = Path.Combine(_root, "new");
        Directory.CreateDirectory(Path.Combine(ApplicationPathMethods.NewApplicationPath, "Logs"));
        // A b.xml with other content already sits in the target subfolder, so TransferFiles must
        // return a message.
        File.WriteAllText(Path.Combine(Path.Combine(ApplicationPathMethods.NewApplicationPath, "Logs"), "b.xml"), "kept");
        Assert.NotEqual("", new ApplicationPathMethods().TransferFiles());
    }

    [Fact]
    public void RollBackRemovesTheTargetItCreatedAndKeepsAnExistingOne()
    {
        var methods = new ApplicationPathMethods();
        ApplicationPathMethods.NewApplicationPath = Path.Combine(_root, "new");
        Assert.Equal("", methods.CreateApplicationFolder(ApplicationPathMethods.NewApplicationPath));
        File.WriteAllText(Path.Combine(ApplicationPathMethods.NewApplicationPath, "a.xml"), "a");
        // RollBack removes a folder that CreateApplicationFolder made, even when a file is in it.
        Assert.Equal("", methods.RollBack());
        Assert.False(Directory.Exists(ApplicationPathMethods.NewApplicationPath));

        // A new instance is used for the second case. Passing an existing tree is accepted, and
        // RollBack then leaves that tree and its files in place.
        methods = new ApplicationPathMethods();
        ApplicationPathMethods.NewApplicationPath = Tree("existing");
        Assert.Equal("", methods.CreateApplicationFolder(ApplicationPathMethods.NewApplicationPath));
        Assert.Equal("", methods.RollBack());
        Assert.True(File.Exists(Path.Combine(ApplicationPathMethods.NewApplicationPath, "a.xml")));
    }

    [Fact]
    public void ConfigSettingIsSetThenReadAndAMissingKeyIsNull()
    {
        string file = Path.Combine(_root, "x.config");
        _config.SetConfigSetting(file, new ConfigSection { Name = "Port", Value = "8080" });
        // Setting the same name twice keeps the last value; a name that was never set reads back
        // as null.
        _config.SetConfigSetting(file, new ConfigSection { Name = "Port", Value = "9090" });
        Assert.Equal("9090", _config.GetConfigSetting(file, "Port"));
        Assert.Null(_config.GetConfigSetting(file, "Host"));
    }

    [Fact]
    public void LogEntryIsAppendedUnderTheApplicationPath()
    {
        // The log is written under the current application path, so the setting is pointed at
        // _root first.
        _config.SetConfigSetting(Routines.GetSettingFilePath(), new ConfigSection { Name = AAESConstants.ST_CURR_APP_PATH, Value = _root });
        ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, "M", "first", null);
        // Two entries with different types and modules, the first with no exception. Both land in
        // Logs\ServerManager.log, and the second includes its exception's message.
        ApplicationLog.Write(ApplicationLog.LogTypes.exception, ApplicationLog.Modules.ta_server, "M", "second", new IOException("disk"));
        string log = File.ReadAllText(Path.Combine(Path.Combine(_root, "Logs"), "ServerManager.log"));
        Assert.Contains("first", log);
        Assert.Contains("disk", log);
    }
}
