/*
 * Plain and portable backups, restored and read back.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;

namespace FortuneKit.Tests;

public sealed class BackupTests : DataRootTest
{
    [Fact]
    public async Task BackupsRestoreTheCustomersAndTheWrongPasswordIsRefused()
    {
        var customers = new SqliteCustomerRepository(ConnectionString);
        await customers.InitializeAsync();
        // The store holds a single customer, Hanako, so a restored copy should hold exactly that
        // one row.
        await customers.CreateAsync(new("Hanako", "", default, null, default, "", ""));
        var backups = new ZipApplicationBackupService(Root);
        // The restored folder has to contain fortunekit.db at its top level, and Single fails if
        // the restore lost or duplicated customers.
        async Task<string> OnlyCustomerIn(BackupResultDto restored)
            => (await new SqliteCustomerRepository($"Data Source={restored.OutputPath}/fortunekit.db").SearchAsync(new())).Single().DisplayName;

        var plain = await new CreateBackupUseCase(backups).ExecuteAsync(Root + "/backups");
        Assert.Equal("Hanako", await OnlyCustomerIn(await new RestoreBackupUseCase(backups).ExecuteAsync(plain.OutputPath, Root + "/plain")));

        var portable = await backups.CreatePortableBackupAsync(Root + "/backups", "pass");
        // A wrong password throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => backups.RestorePortableBackupAsync(portable.OutputPath, Root + "/wrong", "wrong"));
        // A refused restore must leave no target folder behind.
        Assert.False(Directory.Exists(Root + "/wrong"));
        // The same archive still restores after the failed attempt, showing that the wrong
        // password did not damage it.
        Assert.Equal("Hanako", await OnlyCustomerIn(await backups.RestorePortableBackupAsync(portable.OutputPath, Root + "/portable", "pass")));
    }
}
