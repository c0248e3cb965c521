using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ForgeCanvas;
using ZenriZo.App.Documents;
using ZenriZo.App.Printing;
using ZenriZo.App.Services;
using ZenriZo.Domain.Model;
using ZenriZo.Export;
using SkiaSharp;

namespace ZenriZo.App.ViewModels;

/// <summary>Edits the album drafting folder: which sheets it holds, the cover sheet (title block) and their order, and produces the page set for the export jobs — the preview is the very image they print.</summary>
public sealed partial class AlbumViewModel : ObservableObject
{
    /// <summary>
    /// At 3 pixels per millimetre an A4 page previews at 630 by 891 pixels.
    /// </summary>
    private const float PreviewPixelsPerMillimetre = 3f;
    private const string LogoAttachment = "album-logo";

    private readonly EditorContext context;
    private readonly IReadOnlyList<MaterialOption> materials;

    /// <summary>The picked cover logo, encoded image bytes — an unsaved draft until the album settings are applied.</summary>
    private byte[]? logo;

    /// <summary>Whether a cover logo is picked.</summary>
    public bool HasLogo => logo != null;

    /// <summary>The pages exactly as last rendered for the preview — what the PDF job prints.</summary>
    private IReadOnlyList<IAlbumPage> pages = [];

    public AlbumViewModel(EditorContext context, IReadOnlyList<MaterialOption> materials)
    {
        this.context = context;
        this.materials = materials;
        var project = context.Document.Project;
        var album = project.Album;
        // The saved parts come first in their saved order, then every other part, left out.
        Parts = new ObservableCollection<AlbumPartRow>(album.Parts
            .Concat(Enum.GetValues<AlbumPart>().Except(album.Parts))
            .Select(part => new AlbumPartRow(part, album.Parts.Contains(part), Rebuild)));
        Scales = [.. PlanAlbumPage.StandardScales.Select(scale => new Choice<int>(scale, $"1:{scale}"))];
        // The fields are set directly, so the page set is laid out once, below.
        titleText = album.Title ?? project.Name;
        subtitleText = album.Subtitle;
        authorText = album.Author;
        planOnA3 = album.PlanPaper == AlbumPaper.A3;
        withPrices = album.WithPrices;
        tileScale = Scales.FirstOrDefault(choice => choice.Value == album.TileScale);
        logo = album.LogoAttachment is { } key && project.Attachments.TryGetValue(key, out var bytes) ? [.. bytes] : null;
        Rebuild();
    }

    public ObservableCollection<AlbumPartRow> Parts { get; }

    /// <summary>The page navigator rows, in page order: the title page first, then every part's page.</summary>
    public IReadOnlyList<string> PageTitles { get; private set; } = [];

    [ObservableProperty]
    private string? titleText;

    [ObservableProperty]
    private string? subtitleText;

    [ObservableProperty]
    private string? authorText;

    /// <summary>Print on A3 rather than A4.</summary>
    [ObservableProperty]
    private bool planOnA3;

    [ObservableProperty]
    private bool withPrices;

    public IReadOnlyList<Choice<int>> Scales { get; }

    /// <summary>The scale of tiled plans, null when plans are not tiled.</summary>
    [ObservableProperty]
    private Choice<int>? tileScale;

    /// <summary>Whether plans are tiled; turning it on picks 1:50 unless a scale is already chosen.</summary>
    public bool TilesPlans
    {
        get => TileScale is not null;
        // Turning tiling on keeps a scale that is already chosen and falls back to 1:50 only when
        // none is; First throws if Scales holds no 50 entry.
        set => TileScale = value ? TileScale ?? Scales.First(choice => choice.Value == 50) : null;
    }

    /// <summary>The part highlighted in the list.</summary>
    [ObservableProperty]
    private AlbumPartRow? selectedPart;

    /// <summary>The page shown in the preview — zero is the title page, then one per included part.</summary>
    [ObservableProperty]
    private int selectedPage;

    /// <summary>The selected page rendered as a PNG, null before the first rebuild.</summary>
    [ObservableProperty]
    public partial byte[]? Preview { get; private set; }

    /// <summary>The album settings as currently edited.</summary>
    public AlbumSettings Settings =>
        new(
            TitleText.Trim() == context.Document.Project.Name ? null : NullIfEmpty(TitleText),
            NullIfEmpty(SubtitleText),
            NullIfEmpty(AuthorText),
            logo is null ? null : LogoAttachment,
            [.. Parts.Where(row => row.IsIncluded).Select(row => row.Part)],
            PlanOnA3 ? AlbumPaper.A3 : AlbumPaper.A4,
            WithPrices,
            TileScale?.Value);

    /// <summary>
    /// One more than the part pages, because the title page is counted here but never stored in
    /// pages.
    /// </summary>
    public int PageCount => pages.Count + 1;

    /// <summary>The album-level texts used by the page set AND the PDF — the album title falls back to the project name.</summary>
    public AlbumInfo Info => new(
        NullIfEmpty(TitleText) ?? context.Document.Project.Name,
        NullIfEmpty(SubtitleText),
        NullIfEmpty(AuthorText),
        DateOnly.FromDateTime(DateTime.Today),
        logo);

    /// <summary>Writes the drafting folder as a PDF: the same pages the preview draws.</summary>
    public void WritePdf(Stream output) => Album.WritePdf(output, Info, AlbumContent.Texts, pages);

    /// <summary>Moves the selected part one place up.</summary>
    [RelayCommand]
    private void MoveUp() => Move(-1);

    [RelayCommand]
    private void MoveDown() => Move(1);

    [RelayCommand]
    private async Task PickLogo()
    {
        var picked = await context.Shell.PickImage();

        // Decoded and re-encoded as JPEG, not embedded as picked: any format the platform reads comes out one the PDF carries, at a phone photo's bytes not its megapixels.
        if (picked is null || SKBitmap.Decode(picked) is not { } photo)
        {
            return;
        }

        using (photo)
        using (SKBitmap level = photo.Level())
        using (SKImage image = SKImage.FromBitmap(level))
        using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
        {
            // The re-encoded bytes replace any earlier logo but stay out of the project until the
            // PDF is saved.
            logo = data.ToArray();
            OnPropertyChanged(nameof(HasLogo));
            Rebuild();
        }
    }

    [RelayCommand]
    private void RemoveLogo()
    {
        logo = null;
        OnPropertyChanged(nameof(HasLogo));
        Rebuild();
    }

    /// <summary>Asks where to save the PDF, writes it there, then records the album settings in the project.</summary>
    [RelayCommand]
    private async Task SavePdf()
    {
        ProjectDocument document = context.Document;
        string? path = await context.Shell.PickPdfToSave(Info.Title);

        if (path is null)
        {
            return;
        }

        try
        {
            // The file is created before anything is written, so a failing path is caught here and
            // no settings are recorded.
            await using FileStream file = File.Create(path);
            WritePdf(file);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            AppLog.Warning(exception, "Cannot save album PDF");
            // Only IO and access errors are shown to the user; any other exception is left to
            // propagate.
            await context.Shell.ShowError(string.Format(CultureInfo.CurrentCulture, Resources.Strings.SaveFailed, exception.Message));
            return;
        }

        // Recorded only once the export has actually reached its destination.
        Project current = document.Project;
        // Removing the logo also drops its attachment, so a saved project never keeps a logo the
        // album no longer names.
        ImmutableDictionary<string, ImmutableArray<byte>> attachments = logo is null
            ? current.Attachments.Remove(LogoAttachment)
            : current.Attachments.SetItem(LogoAttachment, [.. logo]);

        // The project is only changed when settings or attachments really differ, so saving the
        // same album twice adds no undo step.
        if (!Equivalent(current.Album, Settings) || !current.Attachments.SequenceEqual(attachments))
        {
            document.Apply(current with { Album = Settings, Attachments = attachments }, Resources.Strings.UndoAlbum);
        }
    }

    /// <summary>Compares two album settings, the parts item by item.</summary>
    private static bool Equivalent(AlbumSettings left, AlbumSettings right) =>
        left with { Parts = [] } == right with { Parts = [] } && left.Parts.SequenceEqual(right.Parts);

    private static string? NullIfEmpty(string? text) =>
        string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    private void Move(int step)
    {
        // With no selection, a move does nothing.
        if (SelectedPart is not AlbumPartRow row)
        {
            return;
        }

        int index = Parts.IndexOf(row);
        int destination = index + step;

        // Moving past either end is ignored, so the first part cannot go up and the last cannot go
        // down.
        if (destination >= 0 && destination < Parts.Count)
        {
            Parts.Move(index, destination);
            // Set again after Move so that the list selection stays on the moved row.
            SelectedPart = row;
            Rebuild();
        }
    }

    private void Rebuild()
    {
        // With no parts there is nothing to lay out, and pages and the preview keep their last
        // state.
        if (Parts.Count == 0)
        {
            return;
        }

        // The drafting folder carries the current revisions: drawings change while the parts are open.
        Project revised = context.Document.ViewProject;
        pages = AlbumContent.Pages(revised, Settings, materials);
        List<string> titles = [Resources.Strings.AlbumTitlePage];
        // Numbering starts at 2 because the title page is page 1 and is not in pages.
        titles.AddRange(pages.Select((page, index) => string.Format(CultureInfo.CurrentCulture, "{0}. {1}", index + 2, page.Title)));
        PageTitles = titles.AsReadOnly();
        OnPropertyChanged(nameof(PageTitles));
        OnPropertyChanged(nameof(PageCount));

        // A shrinking folder must not strand the preview on a page that is gone.
        SelectedPage = Math.Clamp(SelectedPage, 0, pages.Count);
        RenderPreview();
    }

    private void RenderPreview()
    {
        // Guarded like Rebuild so that text edits made before any part exists do not render a
        // title page over an empty page list.
        if (Parts.Count == 0)
        {
            return;
        }

        // Page 0 is built on demand from the current texts and page list; every other index is
        // shifted by one to skip the title page.
        IAlbumPage page = SelectedPage == 0 ? Album.TitlePageFor(Info, AlbumContent.Texts, pages) : pages[SelectedPage - 1];

        using SKBitmap bitmap = Album.RenderPage(page, SelectedPage + 1, PageCount, Info, AlbumContent.Texts, PreviewPixelsPerMillimetre);
        using SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 90);
        Preview = data.ToArray();
    }

    /// <summary>
    /// Text changes only repaint the current page: pages is not re-laid, and the title page reads
    /// the texts when it is drawn.
    /// </summary>
    partial void OnTitleTextChanged(string? value) => RenderPreview();

    partial void OnSubtitleTextChanged(string? value) => RenderPreview();

    partial void OnAuthorTextChanged(string? value) => RenderPreview();

    /// <summary>A paper change re-lays every page.</summary>
    partial void OnPlanOnA3Changed(bool value) => Rebuild();

    /// <summary>
    /// Prices change page content, so every page is laid out again, not just the shown one.
    /// </summary>
    partial void OnWithPricesChanged(bool value) => Rebuild();

    /// <summary>
    /// TilesPlans is derived from TileScale, so its change has to be raised by hand.
    /// </summary>
    partial void OnTileScaleChanged(Choice<int>? value)
    {
        OnPropertyChanged(nameof(TilesPlans));
        Rebuild();
    }

    partial void OnSelectedPageChanged(int value) => RenderPreview();
}

/// <summary>One part as the album content panel lists it: the part, its display name, and whether the printed album includes it.</summary>
public sealed partial class AlbumPartRow : ObservableObject
{
    private readonly Action changed;

    public AlbumPartRow(AlbumPart part, bool isIncluded, Action changed)
    {
        this.changed = changed;
        Part = part;
        Name = AlbumContent.NameOf(part);
        this.isIncluded = isIncluded;
    }

    public AlbumPart Part { get; }

    public string Name { get; }

    [ObservableProperty]
    private bool isIncluded;

    /// <summary>
    /// Toggling inclusion calls back into the owner, which is how the page set learns of it.
    /// </summary>
    partial void OnIsIncludedChanged(bool value) => changed();
}
