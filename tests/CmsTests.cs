/*
 * Tests of the client store: each test points the application path setting at its own temporary
 * folder, drives CMSBusiness through adds, updates, deletes, licence checks and folder renames,
 * and then reads the result back, often through a new CMSBusiness instance, so that what is
 * asserted is what was kept rather than what one instance holds. Dispose removes the setting file,
 * which all tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TA.TAES.CMS.BL;
using TA.TAES.CMS.BL.DataContract;
using TA.TAES.Common;
using Xunit;

public class CmsTests : IDisposable
{
    /// <summary>
    /// A new GUID-named folder for each test instance, so clients stored by one test are never seen
    /// by another.
    /// </summary>
    readonly string _root = Path.Combine(Path.GetTempPath(), "tacms" + Guid.NewGuid().ToString("N"));

    public CmsTests()
    {
        // Points the current application path setting at _root before any CMSBusiness call.
        new ConfigurationSettings().SetConfigSetting(Routines.GetSettingFilePath(), new ConfigSection { Name = AAESConstants.ST_CURR_APP_PATH, Value = _root });
    }

    public void Dispose()
    {
        File.Delete(Routines.GetSettingFilePath());
        // The tests never create _root themselves, so it is checked for before the recursive
        // delete.
        if (Directory.Exists(_root)) Directory.Delete(_root, true);
    }

    /// <summary>
    /// Builds an active client with a fixed password and one FolderInfo for each folder path given.
    /// </summary>
    static ClientInfo Client(string name, params string[] folders)
    {
        ClientInfo client = new ClientInfo { UserName = name, Password = "pw", IsActive = true };
        foreach (string folder in folders)
            client.PermissionsGranted.Directories.Add(new FolderInfo { FolderPath = folder });
        return client;
    }

    [Fact]
    public void AddedClientsAreReadBackByANewInstance()
    {
        CMSBusiness cms = new CMSBusiness();
        Assert.True(cms.AddClient(Client("ann", "Product")).IsSuccess);
        Assert.True(cms.AddClient(Client("bob")).IsSuccess);

        // A new instance reads both clients back, in the order they were added.
        List<ClientInfo> clients = new CMSBusiness().GetAllClients().Value;
        Assert.Equal(new[] { "ann", "bob" }, clients.Select(c => c.UserName));
        Assert.Equal("Product", clients[0].PermissionsGranted.Directories[0].FolderPath);
        Assert.Equal(2, AAESConstants.TotalLicenseUsed);
    }

    [Fact]
    public void AddingAnExistingUserNameFails()
    {
        CMSBusiness cms = new CMSBusiness();
        cms.AddClient(Client("ann"));
        // Adding the same user name a second time must fail with a message and leave the single
        // stored client.
        Result<ClientInfo> result = cms.AddClient(Client("ann"));
        Assert.False(result.IsSuccess);
        Assert.False(string.IsNullOrEmpty(result.ResultMessage));
        Assert.Single(cms.GetAllClients().Value);
    }

    [Fact]
    public void UpdateReplacesAndDeleteRemovesTheClient()
    {
        CMSBusiness cms = new CMSBusiness();
        cms.AddClient(Client("ann"));
        cms.AddClient(Client("bob"));
        ClientInfo changed = Client("ann");
        changed.IsActive = false;
        // The update is a new object that carries only the same user name; a new instance must see
        // IsActive turned false, and an unknown name such as carl must fail.
        Assert.True(cms.UpdateClient(changed).IsSuccess);
        Assert.False(new CMSBusiness().GetSpecificClient("ann").Value.IsActive);
        Assert.False(cms.UpdateClient(Client("carl")).IsSuccess);

        Assert.True(cms.DeleteClient(changed).IsSuccess);
        // After a delete the lookup still succeeds, with a null Value, so an absent client is not
        // an error.
        Result<ClientInfo> gone = cms.GetSpecificClient("ann");
        Assert.True(gone.IsSuccess);
        Assert.Null(gone.Value);
        Assert.Equal(1, AAESConstants.TotalLicenseUsed);
    }

    [Fact]
    public void LicenceMismatchDeactivatesTheClientsBeyondTheCount()
    {
        CMSBusiness cms = new CMSBusiness();
        // Adds two more clients than the licence allows; with an allowed count of 3, user0 to
        // user4 are stored.
        int allowed = new AAESLicense().TotalClients;
        for (int i = 0; i < allowed + 2; i++)
            cms.AddClient(Client("user" + i));

        CMSDetails details = cms.GetCMSDetails().Value;
        Assert.True(cms.IsClientDetailsNLicenseMismatch(details));
        // All clients must stay stored; the first allowed ones stay active and the rest are turned
        // inactive. With 3 allowed, user3 and user4 turn inactive, and the mismatch check then
        // reports false.
        cms.FetchClientOnLicenseMismatch(details.ClientInfoList);

        List<ClientInfo> clients = new CMSBusiness().GetAllClients().Value;
        Assert.Equal(allowed + 2, clients.Count);
        Assert.All(clients.Take(allowed), c => Assert.True(c.IsActive));
        Assert.All(clients.Skip(allowed), c => Assert.False(c.IsActive));
        Assert.False(cms.IsClientDetailsNLicenseMismatch(cms.GetCMSDetails().Value));
    }

    [Fact]
    public void FolderPermissionsFollowARenameAndGoOnDelete()
    {
        CMSBusiness cms = new CMSBusiness();
        cms.AddClient(Client("ann", "Product", @"Product\A", @"Product\A\B", @"Product\AB"));

        // The third argument is the path separator. Renaming Product\A also rewrites Product\A\B,
        // but not Product\AB, which shares only the leading characters.
        cms.ReplaceDeleteFolderPermissions(@"Product\A", @"Product\C", @"\");
        Assert.Equal(new[] { "Product", @"Product\C", @"Product\C\B", @"Product\AB" }, Folders(cms));

        // An empty new path removes the folder and, as asserted, its subfolder Product\C\B too.
        cms.ReplaceDeleteFolderPermissions(@"Product\C", string.Empty, @"\");
        Assert.Equal(new[] { "Product", @"Product\AB" }, Folders(cms));
    }

    static IEnumerable<string> Folders(CMSBusiness cms)
    {
        return cms.GetSpecificClient("ann").Value.PermissionsGranted.Directories.Select(f => f.FolderPath);
    }

    [Fact]
    public void CommandLineAddThenUpdateGivesUploadAndCreatePermission()
    {
        CMSBusiness cms = new CMSBusiness();
        // A ClientAddType.None client with one upload-permitted folder. Create permission is then
        // set on the client that AddClient returns and written back with UpdateClient, and a new
        // instance must see both permissions.
        ClientInfo client = new ClientInfo { UserName = "cli", Password = "pw", ClientAddType = ClientAddType.None, IsActive = true };
        FolderInfo folder = new FolderInfo { FolderPath = AAESConstants.PRODUCT_SUBDIR };
        folder.FolderPermissions.IsUploadPermitted = true;
        client.PermissionsGranted.Directories = new List<FolderInfo> { folder };

        Result<ClientInfo> added = cms.AddClient(client);
        added.Value.PermissionsGranted.IsCreatePermitted = true;
        Assert.True(cms.UpdateClient(added.Value).IsSuccess);

        ClientInfo stored = new CMSBusiness().GetSpecificClient("cli").Value;
        Assert.True(stored.IsActive);
        Assert.True(stored.PermissionsGranted.IsCreatePermitted);
        Assert.True(stored.PermissionsGranted.Directories.Single().FolderPermissions.IsUploadPermitted);
    }
}
