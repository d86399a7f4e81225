/*
 * Draws the reading report's A4 pages once, into a PDF for export or as PNG images for preview.
 */
using SkiaSharp;
using Svg.Skia;

namespace FortuneKit.Application.Operations;

public sealed class SkiaReadingReportRenderer : IReadingReportExporter, IReadingReportPreviewer
{
    /// <summary>
    /// A4 in PDF points, 72 per inch; body text stops at Bottom, 770, leaving the lower 72 points
    /// for the footer.
    /// </summary>
    private const float Width = 595, Height = 842, Margin = 48, Bottom = Height - 72;

    // Ink, accent and paper colours of each ReportDesignThemeCatalog id.
    private static readonly Dictionary<string, string> ThemeColors = new(StringComparer.OrdinalIgnoreCase)
    {
        ["washi-classic"] = "#1F2A44 #B8860B #FBF7EE",
        ["sumi-mono"] = "#111111 #808080 #FFFFFF",
        ["enji-elegant"] = "#6B1A2B #C9A227 #FFF8F3",
        ["ai-silver"] = "#1B3A6B #8C99A6 #F4F7FB",
    };

    // One title per ReportExportKind, in the order of the enum.
    private static readonly string[] Titles = ["鑑定書", "鑑定サマリー", "年運鑑定書", "相性鑑定書", "補足資料"];

    public Task<ReportExportResultDto> ExportAsync(ReportExportRequest request, CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(request.OutputDirectory);
        // Milliseconds in the name keep exports in the same second apart.
        var path = Path.Combine(request.OutputDirectory, $"reading-report-{DateTime.Now:yyyyMMdd-HHmmss-fff}.pdf");

        using (var stream = File.Create(path))
        using (var document = SKDocument.CreatePdf(stream))
        {
            // Close finishes the PDF before the stream is disposed, and the length is read only
            // after both using blocks end.
            Draw(request, () => document.BeginPage(Width, Height), document.EndPage);
            document.Close();
        }

        return Task.FromResult(new ReportExportResultDto(path, new FileInfo(path).Length, DateTimeOffset.Now, $"PDFを書き出しました: {path}"));
    }

    public Task<IReadOnlyList<byte[]>> RenderPagesAsync(ReportExportRequest request, CancellationToken cancellationToken = default)
    {
        var pages = new List<byte[]>();
        using var bitmap = new SKBitmap((int)Width, (int)Height);
        using var canvas = new SKCanvas(bitmap);
        // One bitmap serves every page: NewPage clears it with the paper colour and each endPage
        // snapshots it as PNG.
        Draw(request, () => canvas, () => pages.Add(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray()));
        return Task.FromResult<IReadOnlyList<byte[]>>(pages);
    }

    private static void Draw(ReportExportRequest request, Func<SKCanvas> beginPage, Action endPage)
    {
        // The normalized theme id picks a string that splits on spaces into ink, accent and paper.
        var colors = ThemeColors[ReportDesignThemeCatalog.Normalize(request.DesignThemeId!)].Split(' ').Select(SKColor.Parse).ToArray();
        var (ink, accent, paper) = (colors[0], colors[1], colors[2]);
        var profile = request.Profile ?? new PractitionerProfile("", "", "", "", "", "");
        // A profile colour that parses overrides the accent for the brand line only.
        var brandColor = SKColor.TryParse(profile.AccentColorHex, out var color) ? color : accent;
        // A typeface with a CJK glyph is chosen so Japanese renders, else the default.
        var typeface = SKFontManager.Default.MatchCharacter('鑑') ?? SKTypeface.Default;
        using var paint = new SKPaint { IsAntialias = true };
        SKCanvas? canvas = null;
        var y = 0f;

        void NewPage()
        {
            // NewPage first closes any open page; on the first call canvas is still null and
            // EndPage draws nothing.
            EndPage();
            canvas = beginPage();
            canvas.Clear(paper);
            y = Margin;
        }

        void EndPage()
        {
            if (canvas is null)
            {
                return;
            }

            // The footer is drawn as each page closes, so pages begun mid-paragraph get it too.
            Text($"{profile.PractitionerName}  {profile.Contact}", Margin, Bottom + 24, 8, ink);
            Text(profile.Disclaimer, Margin, Bottom + 38, 8, SKColors.Gray);

            if (request.IsTrial)
            {
                // Save and Restore confine the -30° rotation about the page centre to the
                // watermark.
                canvas.Save();
                canvas.RotateDegrees(-30, Width / 2, Height / 2);
                Text("体験版 TRIAL", Width / 2 - 150, Height / 2, 48, SKColors.Red.WithAlpha(90));
                canvas.Restore();
            }

            endPage();
        }

        void Text(string? text, float x, float baseline, float size, SKColor textColor)
        {
            using var font = new SKFont(typeface, size);
            paint.Color = textColor;
            canvas!.DrawText(text ?? "", x, baseline, font, paint);
        }

        void Line(string? text, float size, SKColor textColor)
        {
            // The break test takes the font size as the line height; the baseline sits size points
            // below y and y then moves 1.6 × size, 17.6 points for 11-point text.
            if (y + size > Bottom)
            {
                NewPage();
            }

            Text(text, Margin, y + size, size, textColor);
            y += size * 1.6f;
        }

        void Svg(string svgText)
        {
            using var svg = SKSvg.CreateFromSvg(svgText);

            if (svg.Picture is not { CullRect: { IsEmpty: false } bounds })
            {
                return;
            }

            // Charts fit the 499-point text width and at most 260 points of height: bounds of 200
            // × 100 give min(2.495, 2.6) = 2.495, so 249.5 points tall.
            var scale = Math.Min((Width - 2 * Margin) / bounds.Width, 260 / bounds.Height);

            if (y + bounds.Height * scale > Bottom)
            {
                NewPage();
            }

            canvas!.Save();
            // This lands the picture's top-left bound at the left margin and y.
            canvas.Translate(Margin - bounds.Left * scale, y - bounds.Top * scale);
            canvas.Scale(scale);
            canvas.DrawPicture(svg.Picture);
            canvas.Restore();
            y += bounds.Height * scale + 12;
        }

        NewPage();
        Line($"{profile.LogoGlyph} {profile.Brand}", 12, brandColor);
        Line(Titles[(int)request.Kind], 26, ink);
        paint.Color = accent;
        // The title Line already moved y down 41.6 points, so this 2-point rule sits 12 points
        // above the next line.
        canvas!.DrawRect(Margin, y - 12, Width - 2 * Margin, 2, paint);
        Line($"{request.CustomerName} 様", 16, ink);

        foreach (var (label, value) in new[]
        {
            ("生年月日", request.BirthGregorian), ("旧暦", request.BirthOldCalendar), ("性別", request.GenderLabel),
            ("相談テーマ", request.Theme), ("鑑定方式", request.RuleSetName), ("鑑定者", profile.PractitionerName),
        })
        {
            if (!string.IsNullOrEmpty(value))
            {
                Line($"{label}：{value}", 11, ink);
            }
        }

        Line("鑑定サマリー", 14, accent);

        foreach (var line in request.SummaryLines ?? [])
        {
            Line($"【{line.Group}】{line.Label}：{line.Value}　{line.Note}", 11, ink);
        }

        foreach (var chart in request.ChartSvgs ?? [])
        {
            Svg(chart);
        }

        if (!string.IsNullOrEmpty(request.DayCalendarSvg))
        {
            Line(request.DayCalendarTitle ?? "日盤", 14, accent);
            Svg(request.DayCalendarSvg);
        }

        Line("鑑定文", 14, accent);
        using var bodyFont = new SKFont(typeface, 11);

        // Dropping carriage returns makes CRLF and LF split alike; an empty paragraph still takes
        // one blank line.
        foreach (var paragraph in (request.ReadingText ?? "").Replace("\r", "").Split('\n'))
        {
            var line = "";

            foreach (var character in paragraph)
            {
                // Wrapping is per character, suiting Japanese without spaces; the length check
                // keeps one over-wide character from flushing an empty line.
                if (line.Length > 0 && bodyFont.MeasureText(line + character) > Width - 2 * Margin)
                {
                    Line(line, 11, ink);
                    line = "";
                }

                line += character;
            }

            Line(line, 11, ink);
        }

        // The last page gets its footer and watermark here.
        EndPage();
    }
}
