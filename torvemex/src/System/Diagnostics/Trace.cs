/*
 * An empty internal Trace class declared in System.Diagnostics.
 */
namespace System.Diagnostics
{
	class Trace
	{
	}
}
