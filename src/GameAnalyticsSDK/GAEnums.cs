/*
 * Enumerations for analytics event parameters: resource flow direction, progression status, error
 * severity and gender, each listing Undefined first as its zero value.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}

	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}
	
	// ErrorSeverity
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
	
	//Gender
	public enum GAGender
	{
		Undefined,
		male,
		female
	}
}
