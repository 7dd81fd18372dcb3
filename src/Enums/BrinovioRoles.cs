/*
 * Defines role-name constants, grouped by service in nested static classes. Each value is produced
 * by nameof and so equals the constant's own identifier; renaming a constant therefore changes the
 * role string it stands for. Because they are const, the values are compiled into consuming code
 * and can be used as attribute arguments.
 */
namespace BRINOVIO.Common.Enums
{
    public static class BrinovioRoles
    {
        /// <summary>
        /// Top-level roles that are not grouped under any service class.
        /// </summary>
        public const string Administrator = nameof(Administrator);
        public const string KuratorIB = nameof(KuratorIB);

        /// <summary>
        /// Nested class names do not always match the strings they hold: here BalanceEnergy holds
        /// roles prefixed Balances, so match role strings by value, not by class name.
        /// </summary>
        public static class BalanceEnergy
        {
            public const string BalancesViewer = nameof(BalancesViewer);
            public const string BalancesEditor = nameof(BalancesEditor);
            public const string BalancesExpert = nameof(BalancesExpert);
        }

        public static class BillEnergy
        {
            public const string BillEnergyEditor = nameof(BillEnergyEditor);
            public const string BillEnergyExpert = nameof(BillEnergyExpert);
            public const string BillEnergyManager = nameof(BillEnergyManager);
        }

        public static class BillMoney
        {
            public const string BillMoneyEditor = nameof(BillMoneyEditor);
            public const string BillMoneyExpert = nameof(BillMoneyExpert);
            public const string BillMoneyManager = nameof(BillMoneyManager);
        }

        public static class Chat
        {
            public const string ChatOperator = nameof(ChatOperator);
        }

        public static class ContractManager
        {
            public const string ContractManagerExpert = nameof(ContractManagerExpert);
           }

        public static class DashboardService
        {
            public const string DashboardEditor = nameof(DashboardEditor);
        }

        public static class EDAggregator
        {
            public const string EDAggregatorEditor = nameof(EDAggregatorEditor);
            public const string EDAggregatorManager = nameof(EDAggregatorManager);
        }

        public static class Edm
        {
            public const string EdmViewer = nameof(EdmViewer);
        }

        public static class EnergyLawyer
        {
            public const string EnergyLawyerEditor = nameof(EnergyLawyerEditor);
        }

        public static class MessageService
        {
            public const string MessageExpert = nameof(MessageExpert);
        }

        public static class Orem
        {
            public const string OremPlanner = nameof(OremPlanner);
            public const string OremExpert = nameof(OremExpert);
            public const string OremManager = nameof(OremManager);
            public const string OremRoot = nameof(OremRoot);
            /// <summary>
            /// These two names end in Const and are distinct strings from OremExpert and
            /// OremPlanner.
            /// </summary>
            public const string OremExpertConst = nameof(OremExpertConst);
            public const string OremPlannerConst = nameof(OremPlannerConst);
        }

        public static class OrganisationsManager
        {
            public const string OrganisationsManagerEditor = nameof(OrganisationsManagerEditor);
            public const string OrganisationsManagerViewer = nameof(OrganisationsManagerViewer);
            public const string OrganisationsManagerExpert = nameof(OrganisationsManagerExpert);
            /// <summary>
            /// Joins the three roles above with commas, giving
            /// "OrganisationsManagerEditor,OrganisationsManagerViewer,OrganisationsManagerExpert";
            /// being built from constants only, it is still a compile-time const.
            /// </summary>
            public const string OrganisationsManagerAnyRole = OrganisationsManagerEditor + "," + OrganisationsManagerViewer + "," + OrganisationsManagerExpert;

        }

        public static class PhisicsSchema
        {
            public const string PhisicsSchemaEditor = nameof(PhisicsSchemaEditor);
            public const string PhisicsSchemaExpert = nameof(PhisicsSchemaExpert);
            public const string PhisicsSchemaManager = nameof(PhisicsSchemaManager);
            /// <summary>
            /// These two roles sit under PhisicsSchema although their names carry no such prefix.
            /// </summary>
            public const string DocTechConnEditor = nameof(DocTechConnEditor);
            public const string DocTechConnManager = nameof(DocTechConnManager);
        }

        public static class TariffManager
        {
            public const string TariffManagerExpert = nameof(TariffManagerExpert);
        }

        public static class TaskManager
        {
            /// <summary>
            /// Role names in this group carry no TaskManager prefix, unlike most other groups.
            /// </summary>
            public const string ProcessTemplateEditor = nameof(ProcessTemplateEditor);
            public const string TaskCreator = nameof(TaskCreator);
            public const string TaskViewer = nameof(TaskViewer);
        }
    }
}
