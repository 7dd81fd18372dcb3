namespace BRINOVIO.Common.Enums
{
    public static class BrinovioResourcesScopes
    {
        #region UserData Resource
        public static class UserData
        {
            public static readonly string ResourceName = nameof(UserData);
            public static readonly string OpenIdScope = "openid";
            public static readonly string UserProfileScope = $"{ResourceName}.{nameof(UserProfileScope)}";
        }

        #endregion
        #region LKK Resource
        public static class LKK
        {
            public static readonly string ResourceName = nameof(LKK);
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion
        #region AdminLKK Resource
        public static class AdminLKK
        {
            public static readonly string ResourceName = nameof(AdminLKK);
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion
        #region MailService Resource
        public static class MailService
        {
            public static readonly string ResourceName = nameof(MailService);
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region InternalService Resource
        public static class InternalService
        {
            public static readonly string ResourceName = nameof(InternalService);
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion


        #region Balances Resource
        public static class Balances
        {
            public static readonly string ResourceName = $"BalancesWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region PhisicSchema Resource
        public static class PhisicSchema
        {
            public static readonly string ResourceName = $"PhisicSchemaWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region MessagesService Resource
        public static class MessagesService
        {
            public static readonly string ResourceName = $"MessagesWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
            /// <summary>
            /// Scope для доступа к ServiceDesk_Function
            /// </summary>
            public static readonly string ServiceDeskFuncScope = $"{ResourceName}.{nameof(ServiceDeskFuncScope)}";
        }
        #endregion

        #region EnergySphere Resource
        public static class EnergySphere
        {
            public static readonly string ResourceName = $"EnergySphereWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
            /// <summary>
            /// Scope для доступа к 1С_Function
            /// </summary>
            public static readonly string Sync1cFuncScope = $"{ResourceName}.{nameof(Sync1cFuncScope)}";
        }
        #endregion
        
        #region BillMoney Resource
        public static class BillMoney
        {
            public static readonly string ResourceName = $"BillMoneyWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region BillEnergy Resource
        public static class BillEnergy
        {
            public static readonly string ResourceName = $"BillEnergyWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region FileShare Resource
        public static class FileShare
        {
            public static readonly string ResourceName = $"FileShareWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region Orem Resource
        public static class Orem
        {
            public static readonly string ResourceName = $"OremWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region ReportsService Resource
        public static class ReportsService
        {
            public static readonly string ResourceName = $"ReportsWebApi";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
            /// <summary>
            /// Scope для доступа к ServiceDesk_Function
            /// </summary>
            public static readonly string ServiceDeskFuncScope = $"{ResourceName}.{nameof(ServiceDeskFuncScope)}";
        }
        #endregion

        #region AbbyyService Resource
        public static class AbbyyService
        {
            public static readonly string ResourceName = $"AbbyyService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
            /// <summary>
            /// Scope для доступа к artd_client
            /// </summary>
            public static readonly string ArtdClientScope = $"{ResourceName}.{nameof(ArtdClientScope)}";
        }
        #endregion

        #region DashboardService Resource
        public static class DashboardService
        {
            public static readonly string ResourceName = $"DashboardService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region EnergyLawyerService Resource
        public static class EnergyLawyerService
        {
            public static readonly string ResourceName = $"EnergyLawyerService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion


        #region TariffManagerService Resource
        public static class TariffManagerService
        {
            public static readonly string ResourceName = $"TariffManagerService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region EDAggregatorService Resource
        public static class EDAggregatorService
        {
            public static readonly string ResourceName = $"EDAggregatorService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion        
        
        #region OrganisationsManagerService Resource
        public static class OrganisationsManagerService
        {
            public static readonly string ResourceName = $"OrganisationsManagerService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion
        
        #region ConnectionPointService Resource
        public static class ConnectionPointService
        {
            public static readonly string ResourceName = $"ConnectionPointService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

        #region ContractManagerService Resource
        public static class ContractManagerService
        {
            public static readonly string ResourceName = $"ContractManagerService";
            /// <summary>
            /// Стандартный scope для доступа к ресурсу
            /// </summary>
            public static readonly string DefaultScope = $"{ResourceName}.{nameof(DefaultScope)}";
        }
        #endregion

    }
}
