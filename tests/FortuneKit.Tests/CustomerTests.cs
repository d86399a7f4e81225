/*
 * Customer and reading-session jobs on SqliteCustomerRepository.
 */
using FortuneKit.Application.Customers;

namespace FortuneKit.Tests;

public sealed class CustomerTests : DataRootTest
{
    [Fact]
    public async Task CustomersAreSearchedPagedEditedAndCarryTheirNewestSessionTheme()
    {
        var repository = new SqliteCustomerRepository(ConnectionString);
        await new InitializeCustomerStoreUseCase(repository).ExecuteAsync();
        var ids = new List<string>();
        foreach (var (name, memo) in new[] { ("Sato", "via Suzuki"), ("Suzuki", ""), ("Ito", "") })
        {
            // Sato's memo mentions Suzuki, so a search for "suzu" can match Sato through the memo
            // and Suzuki through the name.
            ids.Add((await new CreateCustomerUseCase(repository).ExecuteAsync(new(name, name, default, null, default, "", memo))).CustomerId);
        }
        foreach (var theme in new[] { "love", "work", "health" })
        {
            // Sessions are created in the order love, work, health, so health is Sato's newest.
            await new CreateReadingSessionUseCase(repository).ExecuteAsync(new(ids[0], "rules", theme));
        }

        var search = new SearchCustomersUseCase(repository);
        // Ito drops out, and Suzuki is expected ahead of Sato.
        Assert.Equal(["Suzuki", "Sato"], (await search.ExecuteAsync(new("suzu"))).Select(c => c.DisplayName));
        // With an empty query and the arguments 2 and 1, two customers are expected: one with no
        // session, whose theme reads as "", and then Sato with his newest theme, health.
        Assert.Equal(["", "health"], (await search.ExecuteAsync(new("", 2, 1))).Select(c => c.LastReadingTheme));
        var sessions = new ListReadingSessionsUseCase(repository);
        // Sessions come back newest first, the reverse of creation.
        Assert.Equal(["health", "work", "love"], (await sessions.ExecuteAsync(ids[0])).Select(s => s.Theme));
        // The page arguments 1 and 1 pick the middle session, work, from the newest-first list.
        Assert.Equal("work", (await sessions.ExecutePageAsync(ids[0], 1, 1)).Single().Theme);

        await new UpdateCustomerUseCase(repository).ExecuteAsync(new(ids[0], "Sato", "", default, null, default, "", "second"));
        Assert.Equal("second", (await new GetCustomerUseCase(repository).ExecuteAsync(ids[0])).Memo);
        await new DeleteCustomerUseCase(repository).ExecuteAsync(ids[0]);
        // After deletion, a get throws KeyNotFoundException rather than returning null.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => new GetCustomerUseCase(repository).ExecuteAsync(ids[0]));
    }
}
