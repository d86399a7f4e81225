/*
 * Lists five report kinds; Standard is first, so it is the default value of the enum.
 */
namespace FortuneKit.Application.Operations;

public enum ReportExportKind
{
    Standard,
    Summary,
    AnnualFortune,
    Compatibility,
    Auxiliary
}
