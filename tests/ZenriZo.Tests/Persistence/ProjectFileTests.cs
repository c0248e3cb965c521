/*
 * Checks that projects survive a round trip through the zip-based project file, that damaged or
 * foreign files fail with a specific ProjectFileError, and that attachments are validated before
 * anything is written. It also checks that saving keeps a bounded set of backups and that the
 * recovery store keeps and discards snapshots. Each test gets its own temporary folder, which
 * Dispose deletes recursively so no files carry over between tests. Sample builds one project that
 * touches walls, openings, rooms, fixtures, low-voltage lines, an underlay attachment and estimate
 * settings. ProjectJson pulls the project.json entry out of a written archive so two projects can
 * be compared by their serialized text.
 */
using System.Collections.Immutable;
using System.IO.Compression;
using System.Text;
using ZenriZo.Domain.Estimating;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;
using ZenriZo.Domain.Units;
using Xunit;

namespace ZenriZo.Tests.Persistence;

public sealed class ProjectFileTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets a fresh folder, and the
    /// random suffix keeps concurrent runs apart.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("zenrizo-file-").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Appends ProjectFile.Extension, so "flat" becomes a file named flat plus that extension
    /// inside the test folder.
    /// </summary>
    private string PathOf(string name) => Path.Combine(folder, name + ProjectFile.Extension);

    private static Project Sample()
    {
        var project = ProjectTemplates.Example(0, "Flat", "Floor 1", "As built");
        var floor = project.Floors[0];
        var room = new Room(RoomId.New(), PlanPoint.Mm(4000, 2500), "Living", RoomType.Living);
        var fixture = new Fixture(FixtureId.New(), "sink", PlanPoint.Mm(3000, 1000), Length.Mm(600), Length.Mm(450), 90)
        {
            Label = "Sink",
            Height = Length.Mm(850),
        };
        var line = new LowVoltageLine(CircuitId.New(), "Network", LowVoltageSystem.Network)
        {
            Cable = "U/UTP cat6",
            Consumers = [fixture.Id],
        };
        // The window goes on the wall with the smallest id value, which makes the choice
        // repeatable even though dictionary keys have no fixed order.
        project = project.UpdateVariant(floor.Id, floor.ActiveVariant, plan => plan with
        {
            Walls = plan.Walls.AddOpening(new Opening(OpeningId.New(), plan.Walls.Walls.Keys.OrderBy(id => id.Value).First(),
                OpeningKind.Window, Length.Mm(3000), Length.Mm(1200), Length.Mm(1400), Length.Mm(900), ElementStatus.Existing)),
            Rooms = plan.Rooms.Add(room.Id, room),
            Fixtures = plan.Fixtures.Add(fixture.Id, fixture),
            Electrical = plan.Electrical with { LowVoltageLines = plan.Electrical.LowVoltageLines.Add(line.Id, line) },
        });
        // The bytes [1, 2, 3, 4] become the attachment "underlay.png", and the estimate gets one
        // false choice and one price so both dictionaries are exercised.
        return project.SetUnderlay(floor.Id, Underlay.Place("underlay.png", 20, 10, Length.Mm(6000)), [1, 2, 3, 4]) with
        {
            Estimate = EstimateSettings.Empty with
            {
                Choices = ImmutableDictionary<WorkPlace, bool>.Empty.Add(new WorkPlace("floor-laminate", room.Id), false),
                WorkPrices = ImmutableDictionary<string, decimal>.Empty.Add("floor-laminate", 12.5m),
            },
        };
    }

    /// <summary>
    /// The project is written to memory instead of disk, and the project.json entry is read back as
    /// text. Comparing these strings checks every serialized field at once, but only while writing
    /// the same project always gives the same text.
    /// </summary>
    private static string ProjectJson(Project project)
    {
        using var memory = new MemoryStream();
        ProjectFile.Write(project, memory);
        using var archive = new ZipArchive(memory, ZipArchiveMode.Read);
        using var reader = new StreamReader(archive.GetEntry("project.json")!.Open());
        return reader.ReadToEnd();
    }

    [Fact]
    public void A_saved_project_loads_back_equal()
    {
        var project = Sample();
        var path = PathOf("flat");
        ProjectFile.Save(project, path);
        // Another part of the program adds its own entry to the same archive; it is ignored.
        using (var archive = ZipFile.Open(path, ZipArchiveMode.Update))
        using (var writer = new StreamWriter(archive.CreateEntry("ui-preferences.json").Open()))
            writer.Write("{}");

        // The extra ui-preferences.json entry added above must not stop the load or change its
        // result.
        var loaded = ProjectFile.Load(path);

        // The whole serialized form is compared first, and the typed asserts below then spot-check
        // values that are easy to lose, such as the cross-reference from the line to the fixture.
        Assert.Equal(ProjectJson(project), ProjectJson(loaded));
        var plan = loaded.Floors[0].Active;
        Assert.Equal(project.Floors[0].Active.Walls.Walls.Keys.Select(id => id.Value).Order(), plan.Walls.Walls.Keys.Select(id => id.Value).Order());
        Assert.Equal(Length.Mm(1200), Assert.Single(plan.Walls.Openings.Values).Width);
        Assert.Equal(RoomType.Living, Assert.Single(plan.Rooms.Values, room => room.Name == "Living").Type);
        var fixture = Assert.Single(plan.Fixtures.Values);
        Assert.Equal(("sink", 90.0, Length.Mm(850)), (fixture.Type, fixture.Rotation, fixture.Height));
        var line = Assert.Single(plan.Electrical.LowVoltageLines.Values);
        Assert.Equal(("Network", LowVoltageSystem.Network, "U/UTP cat6"), (line.Name, line.System, line.Cable));
        Assert.Equal(fixture.Id, Assert.Single(line.Consumers));
        Assert.Equal(12.5m, loaded.Estimate.WorkPrices["floor-laminate"]);
        Assert.False(Assert.Single(loaded.Estimate.Choices).Value);
        Assert.Equal([1, 2, 3, 4], loaded.Attachments["underlay.png"]);
    }

    /// <summary>
    /// A null entry writes a file that is not a zip at all. Otherwise one entry of a valid saved
    /// file is replaced. A schemaVersion above the supported one gives NewerVersion, another format
    /// marker or plain text gives NotAFile, and truncated JSON or null required members give
    /// Corrupted.
    /// </summary>
    [Theory]
    [InlineData("manifest.json", """{"format":"zenrizo-project","schemaVersion":99,"writtenBy":"later"}""", ProjectFileError.NewerVersion)]
    [InlineData("manifest.json", """{"format":"other","schemaVersion":1,"writtenBy":"x"}""", ProjectFileError.NotAFile)]
    [InlineData("project.json", """{"name":"broken",""", ProjectFileError.Corrupted)]
    [InlineData("project.json", """{"name":"x","settings":null,"floors":null}""", ProjectFileError.Corrupted)]
    [InlineData(null, "plain text", ProjectFileError.NotAFile)]
    public void Unreadable_files_give_their_error(string? entry, string content, ProjectFileError error)
    {
        var path = PathOf("bad");
        if (entry is null)
        {
            File.WriteAllText(path, content);
        }
        else
        {
            ProjectFile.Save(Sample(), path);
            using var archive = ZipFile.Open(path, ZipArchiveMode.Update);
            // The entry is deleted and recreated rather than written over, so none of the old,
            // longer content is left after the new bytes.
            archive.GetEntry(entry)!.Delete();
            using var stream = archive.CreateEntry(entry).Open();
            stream.Write(Encoding.UTF8.GetBytes(content));
        }

        // Every failure has to surface as a ProjectFileException carrying the expected error, not
        // as a lower-level exception.
        Assert.Equal(error, Assert.Throws<ProjectFileException>(() => ProjectFile.Load(path)).Error);
    }

    [Fact]
    public void Attachments_are_checked_before_saving()
    {
        var project = Sample();
        var floor = project.Floors[0].Id;
        // 33 MiB of zero bytes, which the test expects to exceed the attachment size limit.
        var huge = project.SetUnderlay(floor, Underlay.Place("huge.png", 20, 10, Length.Mm(6000)),
            ImmutableArray.Create(new byte[33 * 1024 * 1024]));
        // A name containing "../" climbs out of its folder when used as a path. Save must reject
        // it as Corrupted before creating the file, as the File.Exists check confirms.
        var badName = project.SetUnderlay(floor, Underlay.Place("../escape.png", 20, 10, Length.Mm(6000)), [1]);

        Assert.Equal(ProjectFileError.TooLarge, Assert.Throws<ProjectFileException>(() => ProjectFile.ValidateAttachments(huge)).Error);
        Assert.Equal(ProjectFileError.Corrupted,
            Assert.Throws<ProjectFileException>(() => ProjectFile.Save(badName, PathOf("bad"))).Error);
        Assert.False(File.Exists(PathOf("bad")));
    }

    [Fact]
    public void Saving_keeps_the_newest_backups()
    {
        var path = PathOf("flat");
        var backups = Path.Combine(folder, "elsewhere", "backups");
        // Backups go to a nested folder that does not exist yet, and BackupCount 2 limits how many
        // previous versions stay.
        var options = new ProjectFileOptions { BackupDirectory = backups, BackupCount = 2 };

        foreach (var name in new[] { "v1", "v2", "v3", "v4" })
            ProjectFile.Save(Sample() with { Name = name }, path, options);

        // The test relies on backup names sorting ordinally in save order. After four saves, v1
        // has been dropped and v4 is the live file, so only v2 and v3 remain as backups.
        var kept = Directory.GetFiles(backups).Order(StringComparer.Ordinal).ToArray();
        Assert.Equal(["v2", "v3"], kept.Select(file => ProjectFile.Load(file).Name));
        Assert.Equal("v4", ProjectFile.Load(path).Name);
        // No backup or temporary file may be left beside the project itself.
        Assert.Single(Directory.GetFiles(folder));
    }

    [Fact]
    public void The_recovery_store_restores_its_snapshot()
    {
        // The store keys each snapshot by a string ("flat" here). FindRecoverable lists the
        // entries that exist and Discard removes one by its key.
        var store = new RecoveryStore(Path.Combine(folder, "recovery"));
        store.Save("flat", Sample() with { Name = "Unsaved" });

        var entry = Assert.Single(store.FindRecoverable());
        Assert.Equal("flat", entry.Key);
        Assert.Equal("Unsaved", store.Load(entry).Name);
        store.Discard("flat");
        Assert.Empty(store.FindRecoverable());
    }
}
