/*
 * Works like the plain backup service, except that both calls also take a recovery password and
 * restore writes into a target data root.
 */
namespace FortuneKit.Application.Operations;

public interface IPortableApplicationBackupService
{
    Task<BackupResultDto> CreatePortableBackupAsync(string destinationDirectory, string recoveryPassword, CancellationToken cancellationToken = default);
    Task<BackupResultDto> RestorePortableBackupAsync(string backupPath, string targetDataRoot, string recoveryPassword, CancellationToken cancellationToken = default);
}
