/*
 * Describes one card export. The request names the template, size, theme, subject, date, reading,
 * profile and target directory, and the result reports the output path, dimensions, byte size and
 * a message.
 */
using FortuneKit.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

public sealed record SnsCardExportRequest(
    SnsCardTemplateKind Template,
    JyotishReading ReferenceReading,
    string SubjectLabel,
    DateOnly Date,
    SnsCardSizeKind Size,
    SnsCardColorThemeKind ColorTheme,
    PractitionerProfile Profile,
    string OutputDirectory);

public sealed record SnsCardExportResult(
    string OutputPath,
    int Width,
    int Height,
    long FileSizeBytes,
    string Message);
