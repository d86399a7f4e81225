/*
 * Appointment and revenue jobs on SqlitePracticeRepository.
 */
using FortuneKit.Application.Practice;

namespace FortuneKit.Tests;

public sealed class PracticeTests : DataRootTest
{
    private readonly SqlitePracticeRepository _repository;

    /// <summary>
    /// The constructor cannot await, so the store is set up with Wait before each test.
    /// </summary>
    public PracticeTests() => new InitializePracticeStoreUseCase(_repository = new(ConnectionString)).ExecuteAsync().Wait();

    private Task<AppointmentDto> BookAsync(string name, DateTimeOffset at, int fee = 0)
        => new CreateAppointmentUseCase(_repository).ExecuteAsync(new(name, at, fee, "", "booked", ""));

    [Fact]
    public async Task UpcomingListSoonestFirstAndAppointmentsAreSearchedEditedAndDeleted()
    {
        // Sato's booking is 20 days ahead.
        var sato = await BookAsync("Sato", DateTimeOffset.Now.AddDays(20));
        // Ito's booking is 3 days ahead, in the +09:00 offset, so the order must follow the
        // instant and not the offset.
        await BookAsync("Ito", DateTimeOffset.Now.AddDays(3).ToOffset(TimeSpan.FromHours(9)));
        // Ueda's booking is in the past and must not appear among the upcoming ones.
        await BookAsync("Ueda", DateTimeOffset.Now.AddDays(-1));
        var list = new ListAppointmentsUseCase(_repository);
        Assert.Equal(["Ito", "Sato"], (await list.ExecuteAsync()).Select(a => a.CustomerName));

        // The update moves Sato to now with status done, which takes him out of the future list.
        var update = new UpdateAppointmentRequest(sato.AppointmentId, "Sato", DateTimeOffset.Now, 0, "", "done", "");
        await new UpdateAppointmentUseCase(_repository).ExecuteAsync(update);
        // A search for "done" with the further arguments 1 and 0 is expected to find only Sato.
        Assert.Equal("Sato", (await list.SearchAsync(new("done", 1, 0))).Single().CustomerName);
        await new DeleteAppointmentUseCase(_repository).ExecuteAsync(sato.AppointmentId);
        // Updating a deleted appointment throws KeyNotFoundException.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => new UpdateAppointmentUseCase(_repository).ExecuteAsync(update));
    }

    [Fact]
    public async Task RevenueCountsLocalCalendarMonthsAndZeroFillsTheSeries()
    {
        // This is local midnight on the first of the current month, the boundary being tested.
        var month = new DateTimeOffset(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1, 0, 0, 0, DateTimeKind.Local));
        await BookAsync("", month, 1000);
        // One second before the boundary falls in last month.
        await BookAsync("", month.AddSeconds(-1), 200);
        await BookAsync("", month.AddMonths(-3), 30);
        await BookAsync("", month.AddMonths(1), 4);

        // The expected 1 and 1000 match this month alone, and 4 and 1234 match all four bookings
        // (1000+200+30+4).
        Assert.Equal(new(1, 1000, 4, 1234, 1), await new GetRevenueSummaryUseCase(_repository).ExecuteAsync());
        // A 3-month series runs oldest first and ends with this month; the month two back is
        // filled with 0 and 0, the booking three months back falls outside it, and next month is
        // left out.
        Assert.Equal(
            [new($"{month.AddMonths(-2):yyyy-MM}", 0, 0), new($"{month.AddMonths(-1):yyyy-MM}", 1, 200), new($"{month:yyyy-MM}", 1, 1000)],
            await new GetMonthlyRevenueUseCase(_repository).ExecuteAsync(3));
    }
}
