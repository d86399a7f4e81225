/*
 * Creates a backup into a destination directory, or restores one from a backup path into a restore
 * directory, and both report a BackupResultDto.
 */
namespace FortuneKit.Application.Operations;

public interface IApplicationBackupService
{
    Task<BackupResultDto> CreateBackupAsync(string destinationDirectory, CancellationToken cancellationToken = default);
    Task<BackupResultDto> RestoreBackupAsync(string backupPath, string restoreDirectory, CancellationToken cancellationToken = default);
}
