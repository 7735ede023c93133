/*
 * Types for the service log. A status handler is called when an entry is being added or has been
 * added, and when its data is being saved or has been saved. The submit status enum holds the
 * outcomes of submitting an entry, including full-queue and size limits. The type enum lists the
 * kinds of log.
 */
namespace Elmetor.Ops.Posting.ServiceLog
{
	internal interface IServiceLogEntryStatusHandler
	{
		void AddingEntry(ServiceLogEntry entry, string description, int length);

		void DoneAddingEntry(ServiceLogEntry entry, string description, int length);

		void SavingData(ServiceLogEntry entry);

		void DoneSavingData(ServiceLogEntry entry);
	}

	internal enum ServiceLogSubmitStatus
	{
		Success,
		MessageTooLarge,
		QueueFull,
		MaxQueueSizeReached,
		FatalError
	}

	internal enum ServiceLogType
	{
		CommandLog,
		DiscountEngine,
		LogFile,
		LogFileDirectory,
		MenuItemOrderer,
		UILog,
		Communications,
		Services,
		DataStore,
		Employee,
		Jobs,
		Directories,
		SystemFiles,
		PMCServiceStatus,
		PMCLogFileSelection,
		MessageStats,
		PingTest,
		Extensibility,
		Tasks,
		CheckSharing,
		ApplicationProfiler
	}
}
