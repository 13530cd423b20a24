using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Data.Services;

namespace Suite.Tests.Data;

/// <summary>
/// The snapshot an installation writes before each stage and reads back on resume. The installation can be neither
/// built nor read from its file here: its constructor, Initialize and Deserialize all take the file service, whose
/// contract returns a WPF image. Serialize and Deserialize exchange the snapshot with JsonConvert and default
/// settings, so the test goes through JsonConvert on the real type.
/// </summary>
public class SoftwareInstallationTests
{
    [Fact]
    public void Snapshot_ReadsBackItsFieldsAndResumesAtTheNextStage_AndIsWrittenAsTheSameKeys()
    {
        Assert.IsType<JsonISerializableContract>(JsonSerializer.CreateDefault().ContractResolver.ResolveContract(typeof(SoftwareInstallation)));
        var workingDirectory = Path.Combine(Path.GetTempPath(), "Inspect", "7.1");
        var snapshot = new JObject
        {
            ["SoftwareIndexType"] = (int)SoftwareType.Software,
            ["State"] = (int)InstallationState.Downloading,
            ["StateProgress"] = 40d,
            ["OverallProgress"] = 25d,
            ["_CurrentIndex"] = 1,  // the stage that was running
            ["InstalledFullVersion"] = "7.1.2.345",
            ["InstalledMajorVersion"] = "7.1",
            ["InstalledDisplayMajorVersion"] = "7.1.2",
            ["SoftwareName"] = "Inspect",
            ["WorkingDirectory"] = workingDirectory,
        };

        var read = JsonConvert.DeserializeObject<SoftwareInstallation>(snapshot.ToString())!;
        Assert.Equal(
            (SoftwareType.Software, InstallationState.Downloading, 40d, 25d, "7.1.2.345", "7.1", "7.1.2", "Inspect", workingDirectory),
            (read.SoftwareIndexType, read.State, read.StateProgress, read.OverallProgress, read.InstalledFullVersion,
                read.InstalledMajorVersion, read.InstalledDisplayMajorVersion, read.SoftwareName, read.WorkingDirectory));

        var written = JObject.Parse(JsonConvert.SerializeObject(read));
        snapshot["_CurrentIndex"] = 2;  // resuming starts one stage after the interrupted one
        Assert.True(JToken.DeepEquals(snapshot, written), written.ToString());
    }
}
