// The project's files import these namespaces of its own, but no file declares a type in them.
// Each holds one marker type so that the using directives bind; nothing names it. Names that
// would hide another namespace or type of the same name from code in the enclosing namespace
// (Elmetor.Ops.Printing, .Payment, .Guid, .EGateway, ...) are left out.

namespace Elmetor.CashManagement.CmService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.CashManagement.CmService.DbRecords
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.CashManagement.Gateway
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Access
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Accounting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Actions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.AppAssist
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Attributes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.AuthorityLibrary
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.AutomatedTesting.AVDriver
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.BaseClasses
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.BusinessActions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.BusinessFn
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Cache
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Caching
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CaptureState
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Cas
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashDrawer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashDrawerUsers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashManagement.BillChanger
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashManagement.Responses.ExtendedParameters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashManagement.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashManagement.ViewModels
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashManagementHandlers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CashMgmt
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Cash_Drawer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CensusCache
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Cfd
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Check
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CheckAdapters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CheckCalculation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CheckID
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CheckIdentification
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CheckSharing
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ClearAll
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ClockClient
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ClockInOut.Operations
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Collections
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandData
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandHandlers.CashManagementHandlers.Interface
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandHandlers.CashManagementHandlers.Operations
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandHandlers.OpsReports
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandInput
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandInputData
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandModules
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandObject.PriceLookup.SharedMethods
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandObjects.CMCommands.Bank
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandObjects.CMCommands.Drop
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandObjects.Context
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandObjects.Context.Source
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandObjects.Context.Target
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandProcessors.Signature
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandProcessors.UpdateSalesTax
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandRequests
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandResults
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandTranslation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CommandValidators
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Commands.DiningTables
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Commands.TransferTable
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.Classes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.Employee
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.EventAggregation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.Localization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.Persistence.Backups
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.Support
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Common.VoidApprovalHelper
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Along
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.CFDPayStation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.CfdPayStationCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Customer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.DataCapture
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Elmetor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Elmetor.Enums
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.EmployeeClock
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Entertainment
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.GiftCardCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.GiftCardInterface
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Loyalty
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Loyalty.KDS
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.Loyalty.Kiosk
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.OpsCashManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.OrderMessaging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.StoreForwardMonitor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.StoredValueCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.TimedMessagingFileExport
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Comp.TotalPosting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Conditions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Config
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Configuration
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ConfigurationIntegrityChecker
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ConfigurationIntegrityChecker.Client
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ConfigurationIntegrityChecker.SelectiveSecurity
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ConfirmationArea
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Context
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Contracts.Connectors
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Contracts.Connectors.DataConnectors
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Contracts.Connectors.Rfid
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ControlFactory
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Controllers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Controls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Cultures
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CustomerSearch
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.CustomerSignature
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Customers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DTO.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DTO.JournalLogging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DTO.Seats
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DTO.Utility
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Dal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Dal.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DataAccess.TouchTunes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DataBaseFix
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DataExchange
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DataSets.Customer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DataSource
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DataStore.DataConverters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Db
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DbParser
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DealerUtilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DecisionEngine
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.DefaultCondiments
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Delivery.Builders
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Dependencies
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Devices
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Devices.ElectronicPaymentDevice
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Devices.ElectronicPaymentDevice.CharmsGoMobile
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Devices.PaymentDevice
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Discount
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Domain
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EGatewayHandlerUtilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EODWizard
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Email
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EmcWidget
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Enums
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Eod
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EtsPosting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EtsPosting.EtsDataTransferObjects
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EtsPosting.PaymentPosting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EventDispatcher
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EventHandlers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EventMonitor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.EventNotifications.OpsExtensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcessUtils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.Common.Exceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.Common.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.Exceptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.ReadChequeTotal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.ReadSpecificChequeTotal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExecutableProcesses.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Builtin
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Commands.BlockChits
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Commands.CheckOutput
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Commands.StoredValue
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Configuration
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Devices.Mstation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Devices.Printers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Devices.Scales
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Forms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.LaborService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Payment
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Scheduler
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Script
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.Simulator
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensibility.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExtensibilityAPISupport
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ExternalApp
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Features
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Features.Family_Groups
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.FinancialCalculation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.FiscalSupport
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Forms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Forms.Modal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Framework.TemplateManager
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Freestyle
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Gift
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.GuestCheckPricing
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Gui.Components
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Gui.Framework
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Gui.Framework.Components
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Gui.Framework.Layouts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Gui.Framework.Transactional
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.GuiModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HS
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Haddon
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HandlerCommon
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HardKeys
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HardKeys.Translation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Hardware.Models
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Hardware.Parts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HardwareProtocols
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HelperObjects
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.HierarchyText
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.IPDrivers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ImmediateReentry
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Impl
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Input.ViewModels
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.InputSubSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Interface
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Internal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Internal.Commanding
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Internationalization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.InventoryItems
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.IssueHandlers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Itemize
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Journal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.JournalEvents
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Journalization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Journals
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.KDS
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.KDS.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.KDS.DataStoreCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.KDS.DataStoreCommands.BatchCommandHandlers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.KDS.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Kds
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.KeyOperations
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Keyboard
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.LineItems
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Localization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.LogManagers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Logging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.LongRunningOps
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.MacroExecution
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Macros.Operations
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ManagedDevices
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ManagerOverrides
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Meals
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Measurements
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.MenuItemInformation
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.MenuModifiers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Messages
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Messaging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.MiDetail
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.MinorCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Modules
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.MyLabor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Native
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Notification.Results
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OC
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ObjectModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Offline
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OfflineManager.Mobile.OfflineOperations
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.CashManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.CreditFirstCheck
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.CreditFirstCheck.Mobile
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.DTOInputRequest
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.Menu
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.PageExtensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.ReopenLostCheckOps
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Operations.SetupTables
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OperatorTransfer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsApps
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsCashManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsCollectionPackage
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsCollectionPackage.CustomerCollection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsCollectionPackage.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsCustomerDisplayRegistry
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsInputControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsManagedDevices
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsMessage
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsOAuth
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRctMessage
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsReports.CashMgmtReports
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.CheckUtils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.ComboSelection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.Deposit
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.EmployeeRequests
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.EmployeeRequests.MPL
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.EncCardRequest
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.OpsCouponInputRequests
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.Payment
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.QuebecSrm
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.ReceptacleStatusRequest
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsRequests.TimeManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsSOSPOSExtensibility
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsSettings.AppSettingsFiles.OpsSettings
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsSurcharge
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.OpsTasks
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Orders
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Orders.VIPCustomers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PageContainers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PanelControl
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PanelControl.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PassCodeSecurity
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PayProcess.EncPayProc
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Perf
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Performance
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Plugin
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Plugins
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Plugins.DiningOption
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Pos
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PosProcessor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PosText
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Posting.MessageInjection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Posting.TotalPosting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PowerController
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.PrintEftReceipt
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Profiling
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.RVC
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Raising
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Raising.BdsRequests
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ReadCriteria
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Receipts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reporting
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reporting.CrossFooter
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reporting.RDECommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reports.Dealer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reports.OpsReports.Reports
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reports.PrintableReports
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reports.ReportRequest
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reports.ReportResultProcessors
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Reports.Runtime
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Request
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.RestrictionCondition
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.RevenueCenters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.RimsCommunication
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Rounding
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Routing
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.RuleTrace
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.S4URLGenerator
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SAF
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SIM.Device
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Sales
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Sales.Service
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Scales
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Schedule
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ScreenDetailDefinitions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SecondaryLanguage
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SecondaryLanguage.ExtensionMethods
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Security
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SecurityMonitoring
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Service.Interaction.Workload
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.ServiceLogicData
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Session
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Settings
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Shared
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SignAndPay
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Snapshots
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.SpeedKey
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.State.Command
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.State.Command.CC
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.State.Data.ParmConfig
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.State.DataSets
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.State.PalmPilot
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.StoreAndForward
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.StoredValue
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.StringHelper
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Studies
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tab
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TableManagement.Banquet
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tables
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tablet
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tablet.FingerPrint
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tablet.HighSpeedMessaging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TaxService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TeamMember
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Templates
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TenderMedia
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tendering
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tenders
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TendersHelper
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Timeclock
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Timers.Templates
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tools
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TotalsCalculator
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Tours
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Transaction
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TransactionJournal
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Transactional
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Transactions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.TranslationMgr
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UI.Framework
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UIInput
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UIModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UIModes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UIObjects
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UIScreens
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UpdateMenuItems
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UpdateModules.OSCRS
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UpdateModules.TMS
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Upsell
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UserControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Util
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.UxObjects
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.VF
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.WPFTMControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.WSCommunication
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.WSCommunication.MessageHandle
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.WasteManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.WindowsMobile
{
    internal static class NamespaceMarker
    {
    }
}

namespace Elmetor.Ops.Xml
{
    internal static class NamespaceMarker
    {
    }
}
