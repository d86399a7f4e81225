/*
 * Loads a PractitionerProfile with no arguments and saves one back; neither call is cancellable.
 */
namespace FortuneKit.Application.Operations;

public interface IPractitionerProfileStore
{
    PractitionerProfile Load();
    void Save(PractitionerProfile profile);
}
