/*
 * Declares enums for conveyer run states, recipient source kinds and per-domain marking actions.
 */
namespace Verifier
{
	public enum ConveyerState 
	{ 
		Start, 
		Working, 
		Stopped, 
		Finished 
	};
	public enum RecipientsSourceType 
	{ 
		List,
		Database, 
		Text, 
		WAB, 
		Outlook,
		File
	};
	public enum DomainAction 
	{ 
		None, 
		MarkBad, 
		MarkGood 
	};
}
