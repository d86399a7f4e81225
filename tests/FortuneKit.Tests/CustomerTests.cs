/*
 * Customer and reading-session jobs through their use cases on SqliteCustomerRepository.
 */
using FortuneKit.Application.Customers;
using FortuneKit.Domain;

namespace FortuneKit.Tests;

public sealed class CustomerTests : DataRootTest
{
    private readonly SqliteCustomerRepository _repository;

    public CustomerTests()
    {
        _repository = new SqliteCustomerRepository(ConnectionString);
        new InitializeCustomerStoreUseCase(_repository).ExecuteAsync().Wait();
    }

    private Task<CustomerDetailDto> CreateAsync(string name, string memo = "")
        => new CreateCustomerUseCase(_repository).ExecuteAsync(new(name, name.ToLower(), new(1990, 4, 1), null, Gender.Female, "Tokyo", memo));

    [Fact]
    public async Task CustomersAreFoundByKeywordPageUpdatedAndDeleted()
    {
        var sato = await CreateAsync("Sato", "via Suzuki");
        await CreateAsync("Suzuki");
        await CreateAsync("Takahashi");
        var search = new SearchCustomersUseCase(_repository);
        Assert.Equal(["Suzuki", "Sato"], (await search.ExecuteAsync(new("suzu"))).Select(c => c.DisplayName));
        Assert.Equal(["Suzuki"], (await search.ExecuteAsync(new("", 1, 1))).Select(c => c.DisplayName));

        await new UpdateCustomerUseCase(_repository).ExecuteAsync(new(sato.CustomerId, "Sato", "sato", sato.BirthDate, new(8, 30), Gender.Male, "Kyoto", "second"));
        var updated = await new GetCustomerUseCase(_repository).ExecuteAsync(sato.CustomerId);
        Assert.Equal(("second", new TimeOnly(8, 30), Gender.Male), (updated.Memo, updated.BirthTime, updated.Gender));
        Assert.Equal(["Sato"], (await search.ExecuteAsync(new("kyoto"))).Select(c => c.DisplayName));

        await new DeleteCustomerUseCase(_repository).ExecuteAsync(sato.CustomerId);
        var error = await Assert.ThrowsAsync<KeyNotFoundException>(() => new GetCustomerUseCase(_repository).ExecuteAsync(sato.CustomerId));
        Assert.Contains("顧客が見つかりません", error.Message);
        Assert.Equal(2, await _repository.CountAsync());
    }

    [Fact]
    public async Task SessionsListNewestFirstPageAndNameTheCustomerRowTheme()
    {
        var yamada = await CreateAsync("Yamada");
        await CreateAsync("Sato");
        var create = new CreateReadingSessionUseCase(_repository);
        foreach (var theme in new[] { "love", "work", "health" })
        {
            await create.ExecuteAsync(new(yamada.CustomerId, "rules", theme));
        }
        await create.ExecuteAsync(new("other", "rules", "money"));

        var sessions = new ListReadingSessionsUseCase(_repository);
        Assert.Equal(["health", "work", "love"], (await sessions.ExecuteAsync(yamada.CustomerId)).Select(s => s.Theme));
        Assert.Equal(["work"], (await sessions.ExecutePageAsync(yamada.CustomerId, 1, 1)).Select(s => s.Theme));
        Assert.Equal(4, (await sessions.ExecuteAsync()).Count);
        Assert.Equal(["", "health"], (await new SearchCustomersUseCase(_repository).ExecuteAsync(new())).Select(c => c.LastReadingTheme));
    }
}
