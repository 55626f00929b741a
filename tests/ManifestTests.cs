/*
 * Tests how BuildManifestObject loads the Cloud Build manifest from
 * Resources/UnityCloudBuildManifest.scriptable.json, and how it reads, writes and prints its
 * values. xUnit makes a new instance for each test. The constructor makes sure the Resources
 * folder exists, and Dispose deletes the manifest file, so each test starts with no manifest
 * unless it writes one. File.Delete does not throw when the file is already absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityCloud;
using Xunit;

// The scripts keep static state: the scene, the input and VRmodeQuickSwitch.VR_mode_state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ManifestTests : IDisposable
{
    const string ManifestFile = "Resources/UnityCloudBuildManifest.scriptable.json";

    public ManifestTests() => Directory.CreateDirectory("Resources");

    public void Dispose() => File.Delete(ManifestFile);

    [Fact]
    public void LoadsTheManifestThatCloudBuildWrote()
    {
        File.WriteAllText(ManifestFile, "{\"keys\":[\"buildNumber\",\"scmBranch\"],\"values\":[\"12\",\"main\"]}");
        var manifest = BuildManifestObject.LoadCloudBuildManifest();
        Assert.Equal("12", manifest.GetValue("buildNumber"));
        Assert.Equal("{\"buildNumber\":\"12\",\"scmBranch\":\"main\"}", manifest.ToJson());
    }

    [Fact]
    public void KeysAndValuesThatDifferInCountFailToLoad()
    {
        File.WriteAllText(ManifestFile, "{\"keys\":[\"buildNumber\",\"scmBranch\"],\"values\":[\"12\"]}");
        // Two keys with one value must fail with a plain Exception, because Assert.Throws does not
        // accept a derived exception type.
        Assert.Throws<Exception>(() => BuildManifestObject.LoadCloudBuildManifest());
    }

    [Fact]
    public void NoManifestGivesAnEmptyOne()
    {
        var manifest = BuildManifestObject.LoadCloudBuildManifest();
        Assert.Equal("{}", manifest.ToJson());
        Assert.Equal("[BuildManifestObject]\n", manifest.ToString());
    }

    [Fact]
    public void ValuesAreSetReadAndCleared()
    {
        var manifest = BuildManifestObject.LoadCloudBuildManifest();
        manifest.SetValue("buildNumber", "12");
        manifest.SetValues(new Dictionary<string, object> { ["scmBranch"] = "main", ["scmCommitId"] = null });
        // A null value given through SetValues reads back as an empty string. GetValue with a
        // default returns that default only for a key that is missing, as the projectId line
        // shows.
        Assert.Equal("", manifest.GetValue("scmCommitId"));
        Assert.Equal("main", manifest.GetValue("scmBranch", "none"));
        Assert.Equal("none", manifest.GetValue("projectId", "none"));
        Assert.Throws<KeyNotFoundException>(() => manifest.GetValue("projectId"));
        Assert.Equal("[BuildManifestObject]\nbuildNumber=12\nscmBranch=main\nscmCommitId=\n", manifest.ToString());
        manifest.ClearValues();
        Assert.Throws<KeyNotFoundException>(() => manifest.GetValue("buildNumber"));
        manifest.SetValue("scmCommitMessage", "Say \"hi\\\"\n");
        Assert.Equal("{\"scmCommitMessage\":\"Say \\\"hi\\\\\\\"\\u000a\"}", manifest.ToJson());
    }
}
