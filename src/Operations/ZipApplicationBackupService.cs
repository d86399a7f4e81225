/*
 * Backs up the whole data root as one zip. The portable backup is the same zip encrypted with
 * AES-GCM under a key derived from the recovery password (PBKDF2-SHA256, random salt), stored as
 * salt, nonce, tag and cipher text; a wrong password is refused before anything is written.
 */
using System.IO.Compression;
using System.Security.Cryptography;

namespace FortuneKit.Application.Operations;

public sealed class ZipApplicationBackupService(string dataRoot) : IApplicationBackupService, IPortableApplicationBackupService
{
    private const int SaltSize = 16, NonceSize = 12, TagSize = 16;

    public Task<BackupResultDto> CreateBackupAsync(string destinationDirectory, CancellationToken cancellationToken = default)
        => WriteAsync(destinationDirectory, "zip", Zip(), cancellationToken);

    public Task<BackupResultDto> RestoreBackupAsync(string backupPath, string restoreDirectory, CancellationToken cancellationToken = default)
        => Task.FromResult(Extract(File.ReadAllBytes(backupPath), restoreDirectory));

    public Task<BackupResultDto> CreatePortableBackupAsync(string destinationDirectory, string recoveryPassword, CancellationToken cancellationToken = default)
    {
        var zip = Zip();
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);
        var tag = new byte[TagSize];
        var cipher = new byte[zip.Length];

        using (var aes = new AesGcm(Key(recoveryPassword, salt), TagSize))
        {
            aes.Encrypt(nonce, zip, cipher, tag);
        }

        return WriteAsync(destinationDirectory, "fkbackup", [.. salt, .. nonce, .. tag, .. cipher], cancellationToken);
    }

    public Task<BackupResultDto> RestorePortableBackupAsync(string backupPath, string targetDataRoot, string recoveryPassword, CancellationToken cancellationToken = default)
    {
        var data = File.ReadAllBytes(backupPath);
        var zip = new byte[data.Length - SaltSize - NonceSize - TagSize];

        try
        {
            using var aes = new AesGcm(Key(recoveryPassword, data[..SaltSize]), TagSize);
            aes.Decrypt(data.AsSpan(SaltSize, NonceSize), data.AsSpan(SaltSize + NonceSize + TagSize), data.AsSpan(SaltSize + NonceSize, TagSize), zip);
        }
        catch (CryptographicException)
        {
            throw new InvalidOperationException("復元用パスワードが違うか、バックアップが壊れています。何も復元していません。");
        }

        return Task.FromResult(Extract(zip, targetDataRoot));
    }

    // The stores open a connection per call and close it, so the database file is complete here.
    private byte[] Zip()
    {
        using var buffer = new MemoryStream();
        ZipFile.CreateFromDirectory(dataRoot, buffer);
        return buffer.ToArray();
    }

    private static byte[] Key(string password, byte[] salt)
        => Rfc2898DeriveBytes.Pbkdf2(password, salt, 200_000, HashAlgorithmName.SHA256, 32);

    private static async Task<BackupResultDto> WriteAsync(string directory, string extension, byte[] content, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(directory);
        var path = Path.GetFullPath(Path.Combine(directory, $"fortunekit-backup-{DateTime.Now:yyyyMMdd-HHmmss}.{extension}"));
        await File.WriteAllBytesAsync(path, content, cancellationToken);
        return new BackupResultDto(path, content.Length, DateTimeOffset.Now, $"バックアップを作成しました: {path}");
    }

    private static BackupResultDto Extract(byte[] zip, string directory)
    {
        ZipFile.ExtractToDirectory(new MemoryStream(zip), directory, true);
        return new BackupResultDto(Path.GetFullPath(directory), zip.Length, DateTimeOffset.Now, $"バックアップを復元しました: {directory}");
    }
}
