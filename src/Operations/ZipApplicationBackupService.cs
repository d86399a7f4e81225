/*
 * Backs up the data root as a zip; the portable backup is that zip encrypted under a recovery password.
 */
using System.IO.Compression;
using System.Security.Cryptography;

namespace FortuneKit.Application.Operations;

public sealed class ZipApplicationBackupService(string dataRoot) : IApplicationBackupService, IPortableApplicationBackupService
{
    // A portable backup holds the salt, the nonce, the tag and then the cipher text.
    private const int SaltSize = 16, NonceSize = 12, TagSize = 16, HeaderSize = SaltSize + NonceSize + TagSize;

    public Task<BackupResultDto> CreateBackupAsync(string destinationDirectory, CancellationToken cancellationToken = default)
        => Task.FromResult(Write(destinationDirectory, "zip", Zip()));

    public Task<BackupResultDto> RestoreBackupAsync(string backupPath, string restoreDirectory, CancellationToken cancellationToken = default)
        => Task.FromResult(Extract(File.ReadAllBytes(backupPath), restoreDirectory));

    public Task<BackupResultDto> CreatePortableBackupAsync(string destinationDirectory, string recoveryPassword, CancellationToken cancellationToken = default)
    {
        var zip = Zip();
        var backup = new byte[HeaderSize + zip.Length];
        // Random bytes fill the salt and nonce; Encrypt writes the tag and cipher text, and Key
        // reads its salt from the first 16 bytes of this same array.
        RandomNumberGenerator.Fill(backup.AsSpan(0, SaltSize + NonceSize));
        using var aes = new AesGcm(Key(recoveryPassword, backup), TagSize);
        // GCM cipher text has the zip's length, so it exactly fills the array after the 44-byte
        // header.
        aes.Encrypt(backup.AsSpan(SaltSize, NonceSize), zip, backup.AsSpan(HeaderSize), backup.AsSpan(SaltSize + NonceSize, TagSize));
        return Task.FromResult(Write(destinationDirectory, "fkbackup", backup));
    }

    public Task<BackupResultDto> RestorePortableBackupAsync(string backupPath, string targetDataRoot, string recoveryPassword, CancellationToken cancellationToken = default)
    {
        var backup = File.ReadAllBytes(backupPath);
        // Everything after the 44-byte header is cipher text, so the plain zip has the same
        // length.
        var zip = new byte[backup.Length - HeaderSize];

        try
        {
            using var aes = new AesGcm(Key(recoveryPassword, backup), TagSize);
            // A wrong password gives a different key, and it or any changed byte fails the tag
            // check, which surfaces as CryptographicException and is reported as one message.
            aes.Decrypt(backup.AsSpan(SaltSize, NonceSize), backup.AsSpan(HeaderSize), backup.AsSpan(SaltSize + NonceSize, TagSize), zip);
        }
        catch (CryptographicException)
        {
            throw new InvalidOperationException("復元用パスワードが違うか、バックアップが壊れています。");
        }

        return Task.FromResult(Extract(zip, targetDataRoot));
    }

    // The stores close their connection after each call, so the database file is complete here.
    private byte[] Zip()
    {
        using var buffer = new MemoryStream();
        // Entries are stored relative to dataRoot, so extracting into another directory rebuilds
        // the same layout there.
        ZipFile.CreateFromDirectory(dataRoot, buffer);
        return buffer.ToArray();
    }

    /// <summary>
    /// Same password and salt always give the same key: PBKDF2 with SHA-256 and 200,000 iterations
    /// producing 32 bytes, an AES-256 key.
    /// </summary>
    private static byte[] Key(string password, byte[] backup)
        => Rfc2898DeriveBytes.Pbkdf2(password, backup[..SaltSize], 200_000, HashAlgorithmName.SHA256, 32);

    private static BackupResultDto Write(string directory, string extension, byte[] content)
    {
        // The folder is created if needed and its full path used; the name carries the time to the
        // second.
        var path = Path.Combine(Directory.CreateDirectory(directory).FullName, $"fortunekit-backup-{DateTime.Now:yyyyMMdd-HHmmss}.{extension}");
        File.WriteAllBytes(path, content);
        return new BackupResultDto(path, content.Length, DateTimeOffset.Now, $"バックアップを作成しました: {path}");
    }

    private static BackupResultDto Extract(byte[] zip, string directory)
    {
        // Existing files in the target are overwritten.
        ZipFile.ExtractToDirectory(new MemoryStream(zip), directory, true);
        return new BackupResultDto(Path.GetFullPath(directory), zip.Length, DateTimeOffset.Now, $"バックアップを復元しました: {directory}");
    }
}
