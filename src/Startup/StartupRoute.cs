/*
 * Names three startup destinations; FirstRunDiagnostics comes first, so it is the default value.
 */
namespace FortuneKit.Application.Startup;

public enum StartupRoute
{
    FirstRunDiagnostics,
    ManualActivation,
    Dashboard
}
