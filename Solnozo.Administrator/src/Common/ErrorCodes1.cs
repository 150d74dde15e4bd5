/*
 * Holds the first-level error code tags that start log messages, each a bracketed string.
 * CreateAdapter's warnings, for example, start with the D100 and D130 tags.
 */
namespace Solnozo.Administrator.Common
{
	internal sealed class ErrorCodes1
	{
		public const string ERRORCODE1_D100_DONOTHINGJUSTREPORT = "[ERR1=D100]";
		public const string ERRORCODE1_D110_RESTARTCOMPONENT = "[ERR1=D110]";
		public const string ERRORCODE1_D120_CHECKEXTERNALCOMPONENT = "[ERR1=D120]";
		public const string ERRORCODE1_D130_CALLSUPPORT = "[ERR1=D130]";
		public const string ERRORCODE1_D140_CALLEXTERNALSUPPORT = "[ERR1=D140]";
		public const string ERRORCODE1_D150_FURTHERINVESTIGATION = "[ERR1=D150]";

		/// <summary>
		/// The private constructor keeps the constant-only class from being created outside itself.
		/// </summary>
		private ErrorCodes1() {}
	}
}
