/*
 * Checks the INN attribute directly on sample values and through an MVC action whose parameters
 * ValidateActionParameters validates; the action returns the model-state errors for its parameter,
 * so an empty JSON array means valid.
 */
using BRINOVIO.Common.Validations;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace BRINOVIO.Common.Tests;

[Route("inn")]
public class InnController : Controller
{
    [HttpGet("{inn}")]
    [ValidateActionParameters]
    public IEnumerable<string> Check([ValidateINN] string inn) => ModelState[nameof(inn)]!.Errors.Select(error => error.ErrorMessage);
}

public class ValidationTests
{
    /// <summary>
    /// Covers valid 10- and 12-digit values, values with altered final digits, a letter, lengths 11
    /// and 9, and null.
    /// </summary>
    [Theory]
    [InlineData("7707083893", true)]
    [InlineData("7707083890", false)]
    [InlineData("77070838A3", false)]
    [InlineData("500100732259", true)]
    [InlineData("500100732258", false)]
    [InlineData("500100732241", false)]
    [InlineData("50010073225", false)]
    [InlineData("770708389", false)]
    [InlineData(null, false)]
    public void INN_check_digits_decide(string inn, bool valid)
    {
        Assert.Equal(valid, new ValidateINN().IsValid(inn));
    }

    [Fact]
    public async Task Action_parameters_are_checked_by_their_attributes()
    {
        // AddApplicationPart adds the test assembly so MVC discovers InnController.
        using var service = await TestService.Start(endpoints => endpoints.MapControllers(),
            services: services => services.AddControllers().AddApplicationPart(typeof(InnController).Assembly));

        var valid = await service.GetTestClient().GetStringAsync("/inn/7707083893");
        var invalid = await service.GetTestClient().GetStringAsync("/inn/77070838A3");

        Assert.Equal("[]", valid);
        Assert.Contains("\"The field inn is invalid.\"", invalid);
    }
}
