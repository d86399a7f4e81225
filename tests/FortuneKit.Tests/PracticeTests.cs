/*
 * Appointment and revenue jobs through their use cases on SqlitePracticeRepository.
 */
using FortuneKit.Application.Practice;

namespace FortuneKit.Tests;

public sealed class PracticeTests : DataRootTest
{
    private readonly SqlitePracticeRepository _repository;

    public PracticeTests()
    {
        _repository = new SqlitePracticeRepository(ConnectionString);
        new InitializePracticeStoreUseCase(_repository).ExecuteAsync().Wait();
    }

    private Task<AppointmentDto> BookAsync(string name, DateTimeOffset at, int fee)
        => new CreateAppointmentUseCase(_repository).ExecuteAsync(new(name, at, fee, "love", "booked", name + " memo"));

    [Fact]
    public async Task AppointmentsAreBookedEditedListedSoonestFirstAndDeleted()
    {
        var later = await BookAsync("Sato", DateTimeOffset.Now.AddDays(20), 5000);
        await BookAsync("Suzuki", DateTimeOffset.Now.AddDays(3).ToOffset(TimeSpan.FromHours(9)), 8000);
        await BookAsync("Tanaka", DateTimeOffset.Now.AddDays(-1), 3000);
        var list = new ListAppointmentsUseCase(_repository);
        Assert.Equal(["Suzuki", "Sato"], (await list.ExecuteAsync()).Select(a => a.CustomerName));

        await new UpdateAppointmentUseCase(_repository).ExecuteAsync(new(later.AppointmentId, "Sato", DateTimeOffset.Now.AddDays(1), 6000, "work", "done", ""));
        Assert.Equal(("Sato", 6000, "done"), (await list.ExecuteAsync(1)).Select(a => (a.CustomerName, a.Fee, a.Status)).Single());
        Assert.Equal(["Tanaka"], (await list.SearchAsync(new("tanaka m"))).Select(a => a.CustomerName));
        Assert.Single(await list.SearchAsync(new("", 1, 2)));

        await new DeleteAppointmentUseCase(_repository).ExecuteAsync(later.AppointmentId);
        Assert.Equal(2, (await list.SearchAsync(new())).Count);
        await Assert.ThrowsAsync<KeyNotFoundException>(() => new UpdateAppointmentUseCase(_repository).ExecuteAsync(new(later.AppointmentId, "", default, 0, "", "", "")));
    }

    [Fact]
    public async Task RevenueCountsLocalCalendarMonthsAndZeroFillsTheSeries()
    {
        var monthStart = new DateTimeOffset(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1, 0, 0, 0, DateTimeKind.Local));
        await BookAsync("this", monthStart, 1000);
        await BookAsync("last", monthStart.AddSeconds(-1), 200);
        await BookAsync("old", monthStart.AddMonths(-3), 30);
        await BookAsync("next", monthStart.AddMonths(1), 4);

        Assert.Equal(new(1, 1000, 4, 1234, 1), await new GetRevenueSummaryUseCase(_repository).ExecuteAsync());
        Assert.Equal(
            [new(monthStart.AddMonths(-2).ToString("yyyy-MM"), 0, 0), new(monthStart.AddMonths(-1).ToString("yyyy-MM"), 1, 200), new(monthStart.ToString("yyyy-MM"), 1, 1000)],
            await new GetMonthlyRevenueUseCase(_repository).ExecuteAsync(3));
    }
}
