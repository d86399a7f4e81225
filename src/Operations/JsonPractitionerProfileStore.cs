/*
 * Persists the practitioner profile as indented JSON using web defaults (camelCase names). Load
 * never throws: it returns the supplied default when the file is missing, unreadable or malformed,
 * or when it deserializes to null.
 */
using System.Text.Json;

namespace FortuneKit.Application.Operations;

public sealed class JsonPractitionerProfileStore(string path, PractitionerProfile defaultProfile) : IPractitionerProfileStore
{
    public PractitionerProfile Load()
    {
        try
        {
            if (File.Exists(path))
            {
                var json = File.ReadAllText(path);

                var profile = JsonSerializer.Deserialize<PractitionerProfile>(json, Options);

                if (profile is not null)
                {
                    return profile;
                }
            }
        }
        catch
        {
        }

        return defaultProfile;
    }

    public void Save(PractitionerProfile profile)
    {
        // Creating the parent folder first keeps a first save from failing; unlike Load, Save lets
        // I/O errors propagate to the caller.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);

        File.WriteAllText(path, JsonSerializer.Serialize(profile, Options));
    }

    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };
}
