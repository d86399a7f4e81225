/*
 * Plain and portable backups through ZipApplicationBackupService, restored into empty folders and
 * read back with SqliteCustomerRepository.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;

namespace FortuneKit.Tests;

public sealed class BackupTests : DataRootTest
{
    private readonly ZipApplicationBackupService _backups;

    public BackupTests()
    {
        var data = Path.Combine(Root, "data");
        var customers = new SqliteCustomerRepository($"Data Source={Path.Combine(Directory.CreateDirectory(data).FullName, "fortunekit.db")};Pooling=False");
        customers.InitializeAsync().Wait();
        customers.CreateAsync(new("Hanako", "hanako", new(1990, 4, 1), null, default, "", "")).Wait();
        _backups = new ZipApplicationBackupService(data);
    }

    private async Task<int> CustomersIn(string dataRoot)
        => (await new SqliteCustomerRepository($"Data Source={Path.Combine(dataRoot, "fortunekit.db")};Pooling=False").SearchAsync(new())).Count;

    [Fact]
    public async Task PlainBackupRestoresTheCustomers()
    {
        var backup = await new CreateBackupUseCase(_backups).ExecuteAsync(Path.Combine(Root, "backups"));
        var restored = await new RestoreBackupUseCase(_backups).ExecuteAsync(backup.OutputPath, Path.Combine(Root, "restored"));
        Assert.Equal(1, await CustomersIn(restored.OutputPath));
    }

    [Fact]
    public async Task PortableBackupNeedsItsPassword()
    {
        var backup = await _backups.CreatePortableBackupAsync(Path.Combine(Root, "backups"), "合言葉");
        await Assert.ThrowsAsync<InvalidOperationException>(() => _backups.RestorePortableBackupAsync(backup.OutputPath, Path.Combine(Root, "wrong"), "違う"));
        Assert.False(Directory.Exists(Path.Combine(Root, "wrong")));

        var restored = await _backups.RestorePortableBackupAsync(backup.OutputPath, Path.Combine(Root, "restored"), "合言葉");
        Assert.Equal(1, await CustomersIn(restored.OutputPath));
    }
}
