using System;
using System.Diagnostics;
using PrivaNo.PaulBunyan;

///<summary>Shows the wrapper in use: a component, a context, a logger, messages and a scope</summary>
public class Program
{
	public static int Main()
	{
		if (ManagedWrapper.minitialize() != 1)
		{
			return 1;
		}

		PBComponent component = new PBComponent("Example", "Software\\Example");
		PBContext context = new PBContext("Main");
		PBLogger logger = new PBLogger(component, context);

		// Verbose messages are masked out of the component, so the third message does not show.
		component.SetExclude((uint)PBMessageType.Verbose);
		PBUtil.Log(PBMessageType.Informational, "Starting with {0} items", 3);
		PBUtil.Log(PBMessageType.Warning, "Item {0} is {1}", 2, "late");
		PBUtil.Log(PBMessageType.Verbose, "Details of item {0}", 2);

		StackFrame where = PBLocs.PBLoc();
		using (new PBScopeLogger(where.GetFileName(), (uint)where.GetFileLineNumber(), PBMessageType.Status, "Summing", logger))
		{
			int sum = 0;
			for (int item = 1; item <= 3; item++)
			{
				sum += item;
			}
			PBUtil.Log(PBMessageType.Informational, "Sum is {0}", sum);
		}

		return ManagedWrapper.mterminate() == 1 ? 0 : 1;
	}
}
