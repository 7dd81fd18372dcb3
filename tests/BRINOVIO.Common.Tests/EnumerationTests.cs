/*
 * Tests naming helpers and enumeration-style classes. It covers queue endpoint names derived from
 * the message type, claim type lists gathered from groups of constants, and enumeration classes
 * whose static instances are listed by name. The endpoint test builds hosting environments and an
 * in-memory configuration directly, without starting a host.
 */
using BRINOVIO.Common.Defaults;
using BRINOVIO.Common.Enums;
using BRINOVIO.Common.Logger;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting.Internal;

namespace BRINOVIO.Common.Tests;

public class EnumerationTests
{
    [Fact]
    public void Queue_endpoints_are_named_by_message_type_and_per_machine_in_development()
    {
        var production = new HostingEnvironment { EnvironmentName = "Production" };
        var development = new HostingEnvironment { EnvironmentName = "Development" };
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["RabbitMq:RabbitMQUri"] = "rabbitmq://broker/vhost"
        }).Build();

        Assert.Equal(typeof(Item).FullName, EndpointLocatorMq.GetEndpointName<Item>(production));
        // In Development, four dot-separated numbers are appended to the type's full name. Their
        // values vary, so the name is checked only by pattern.
        Assert.Matches(@"^BRINOVIO\.Common\.Tests\.Item\d+\.\d+\.\d+\.\d+$", EndpointLocatorMq.GetEndpointName<Item>(development));
        // The full address is the configured broker URI with the production endpoint name added as
        // one more path segment.
        Assert.Equal(new Uri("rabbitmq://broker/vhost/BRINOVIO.Common.Tests.Item"),
            new EndpointLocatorMq(configuration, production).GetFullEndpointName<Item>());
    }

    [Fact]
    public void Claims_list_every_group_in_order_and_constants_keep_their_names()
    {
        var groups = BrinovioClaims.Profile.GetAllClaimTypes()
            .Concat(BrinovioClaims.Balances.GetAllClaimTypes()).Concat(BrinovioClaims.BillMoney.GetAllClaimTypes())
            .Concat(BrinovioClaims.MessageService.GetAllClaimTypes()).Concat(BrinovioClaims.Orem.GetAllClaimTypes());

        // AllClaims must equal the five groups concatenated in exactly this order, not just hold
        // the same claims.
        Assert.Equal(groups, BrinovioClaims.AllClaims);
        Assert.Contains("email", BrinovioClaims.AllClaims);
        Assert.Contains("http://brinovio.tn/Orem/AllowedGTP", BrinovioClaims.AllClaims);
        Assert.Empty(BrinovioClaims.Profile.GetAllClaimTypes(typeof(ObsoleteAttribute)));
        Assert.Equal("BillMoneyEditor", BrinovioRoles.BillMoney.BillMoneyEditor);
        Assert.Equal("LKK.DefaultScope", BrinovioResourcesScopes.LKK.DefaultScope);
    }

    private class Color : EnumerationType<Color, string>
    {
        public static readonly Color Red = new("Red", "#f00");
        public static readonly Color Green = new("Green", "#0f0");
        public Color(string name, string value) : base(name, value) { }
    }

    [Fact]
    public void Enumeration_classes_list_their_instances_by_name()
    {
        // An instance's ToString is its name, so these arrays give the instance names in the order
        // GetAll returns them.
        Assert.Equal(new[] { "None", "Start", "Finish", "Success", "Denied", "Failed" }, SecurityResult.GetAll().Select(result => result.ToString()));
        Assert.Equal(new[] { "Red", "Green" }, Color.GetAll().Select(color => color.ToString()));
        // Value holds the second constructor argument, separate from the name.
        Assert.Equal("#0f0", Color.Green.Value);
        // Color's constructor only calls the base, so the ArgumentNullException for a null name
        // comes from the base class.
        Assert.Throws<ArgumentNullException>(() => new Color(null, "#00f"));
    }
}
