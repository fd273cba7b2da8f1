/*
 * Each test builds components, contexts and loggers, runs its writes inside Logged and compares
 * the lines read back with the text Scopes builds. Each write gives an entry line with ">" and an
 * exit line with "<", in the form file(line), message type in hex, COMPONENT/CONTEXT, then the
 * text. Objects made outside Logged are still used after the wrapper is stopped and started again.
 * What the native side keeps, such as defaults, enable flags and masks, is shown only through
 * these lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Xunit;

// The native side keeps one output and one set of defaults for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivaNo.PaulBunyan.Tests
{
	public class PaulBunyanNetWrapperTests
	{
		///<summary>Names looked up by string id, as a program's resources would give them</summary>
		private class Names : ResourceManager
		{
			public override string GetString(string name)
			{
				// The id "id" comes back as "Named id", which is the text the expected lines look
				// for.
				return "Named " + name;
			}
		}

		///<summary>Runs the work between minitialize and mterminate and returns the lines it wrote</summary>
		private static string[] Logged(Action work)
		{
			// GetTempFileName creates the file empty, so a run that writes nothing reads back as
			// an empty array.
			string path = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("PBLOG", path);
			Assert.Equal(1, ManagedWrapper.minitialize());
			work();
			Assert.Equal(1, ManagedWrapper.mterminate());
			// The file is read only after mterminate has returned 1.
			return File.ReadAllLines(path);
		}

		private static void Write(PBLogger logger, PBMessageType msgType = PBMessageType.Error)
		{
			// Disposing at once gives the entry line and then the exit line for "m" at f.cs(1),
			// when the parts let the type through.
			new PBScopeLogger("f.cs", 1, msgType, "m", logger).Dispose();
		}

		///<summary>The entry and exit lines that Write gives for each COMPONENT/CONTEXT</summary>
		private static string[] Scopes(PBMessageType msgType, params string[] names)
		{
			// The type is printed as eight upper-case hex digits; Error (0x20) gives "f.cs(1)
			// 0x00000020 ".
			string start = "f.cs(1) 0x" + ((uint)msgType).ToString("X8") + " ";
			return names.SelectMany(n => new[] { start + n + ": > m", start + n + ": < m" }).ToArray();
		}

		[Fact]
		public void StartAndStopReturnOneAndZeroWhereTheNativeSideFails()
		{
			// A run with no work writes nothing; then a PBLOG path in a folder that does not exist
			// makes minitialize return 0, while mterminate still returns 1.
			Assert.Empty(Logged(() => { }));
			Environment.SetEnvironmentVariable("PBLOG", "/no/such/folder/pb.log");
			Assert.Equal(0, ManagedWrapper.minitialize());
			Assert.Equal(1, ManagedWrapper.mterminate());
		}

		[Fact]
		public unsafe void ComponentsAreMadeCopiedAndSwitched()
		{
			PBContext context = new PBContext("Ctx", true, 0, PBOption.NoDefault);
			PBComponent made = new PBComponent("Made", "Key", false, (uint)PBMessageType.Warning, PBOption.NoDefault);
			PBComponent copy = new PBComponent(made);
			PBComponent fromNative = new PBComponent((tagPB_COMPONENT*)(CPBComponent*)made, PBOption.NoDefault);
			PBComponent fromResource = new PBComponent("id", new Names(), "Key");
			Assert.NotNull(PBUtil.ResolveResourceManager(null));

			Assert.Empty(Logged(() => Write(new PBLogger(copy, context))));
			// Enable with no argument turns the part on and returns the old state, here false;
			// that is why copy writes its Error line below.
			Assert.False(copy.Enable());
			// fromNative is enabled but keeps its Warning mask, so its Warning write below gives
			// no lines.
			Assert.False(fromNative.Enable(true));
			Assert.Equal((uint)PBMessageType.Warning, copy.SetExclude(3));
			// SetExclude with no argument clears the mask and returns the old one, 3.
			Assert.Equal(3u, copy.SetExclude());
			string[] lines = Logged(() =>
			{
				Write(new PBLogger(fromNative, context), PBMessageType.Warning);
				Write(new PBLogger(copy, context));
				Write(new PBLogger(fromResource, context));
			});
			Assert.Equal(Scopes(PBMessageType.Error, "Made/Ctx", "Named id/Ctx"), lines);
		}

		[Fact]
		public void ContextsAreMadeCopiedAndSwitched()
		{
			PBComponent component = new PBComponent("Comp", "Key", true, 0, PBOption.NoDefault);
			PBContext made = new PBContext("Made", false, (uint)PBMessageType.Warning, PBOption.NoDefault);
			PBContext copy = new PBContext(made);
			PBContext fromResource = new PBContext("id", new Names());

			Assert.Empty(Logged(() => Write(new PBLogger(component, copy))));
			Assert.False(copy.Enable());
			Assert.True(copy.Enable(true));
			string[] lines = Logged(() =>
			{
				Write(new PBLogger(component, copy), PBMessageType.Warning);
				Write(new PBLogger(component, copy));
				Write(new PBLogger(component, fromResource));
			});
			Assert.Equal(Scopes(PBMessageType.Error, "Comp/Made", "Comp/Named id"), lines);
			Assert.Equal((uint)PBMessageType.Warning, copy.SetExclude());
			Assert.Equal(0u, copy.SetExclude(1));
		}

		[Fact]
		public void LoggersGoThroughTheirPartsOrTheDefaults()
		{
			PBComponent component = new PBComponent("Comp", "Key", true, 0, PBOption.NoDefault);
			PBContext context = new PBContext("Ctx", true, 0, PBOption.NoDefault);
			// Made with only a name and a key, this component becomes the default, as the third
			// write shows.
			new PBComponent("DefaultComp", "Key");
			new PBContext("DefaultCtx", true, 0, PBOption.ModuleDefault);
			PBLogger logger = new PBLogger(component, context, false, 0);

			Assert.False(logger.Enable());
			Assert.True(logger.Enable(true));
			Assert.Equal(0u, logger.SetExclude(4));
			Assert.Equal(4u, logger.SetExclude());
			string[] lines = Logged(() =>
			{
				Write(logger);
				Write(new PBLogger(component));
				// A logger given no parts uses the default component and the default context.
				Write(new PBLogger());
			});
			Assert.Equal(Scopes(PBMessageType.Error, "Comp/Ctx", "Comp/DefaultCtx", "DefaultComp/DefaultCtx"), lines);
		}

		[Fact]
		public void DefaultsAreTheModulesOrTheCallingThreads()
		{
			new PBComponent("ModuleComp", "Key", true, 0, PBOption.ModuleDefault);
			new PBContext("ModuleCtx", true, 0, PBOption.ModuleDefault);
			string[] lines = Logged(() =>
			{
				Thread thread = new Thread(() =>
				{
					// The thread's own defaults win over the module's on that thread only; the
					// main thread's write below still gets ModuleComp/ModuleCtx.
					PBUtil.SetDefaultComponent(new PBComponent("ThreadComp", "Key", true, 0, PBOption.NoDefault), (int)PBOption.ThreadDefault);
					new PBContext("ThreadCtx", true, 0, PBOption.ThreadDefault);
					Write(null);
				});
				thread.Start();
				thread.Join();
				Write(null);
				PBUtil.SetDefaultContext(new PBContext("SetCtx", true, 0, PBOption.NoDefault), (int)PBOption.ModuleDefault);
				// A NoDefault context leaves SetCtx as the module default.
				new PBContext("NoDefault", true, 0, PBOption.NoDefault);
				Write(null);
			});
			Assert.Equal(Scopes(PBMessageType.Error, "ThreadComp/ThreadCtx", "ModuleComp/ModuleCtx", "ModuleComp/SetCtx"), lines);
		}

		[Fact]
		public void LogWritesTheFormattedTextAtTheCallersFileAndLine()
		{
			new PBComponent("Comp", "Key");
			new PBContext("Ctx");
			StackFrame here = null;
			string[] lines = Logged(() =>
			{
				here = new StackFrame(0, true);
				PBUtil.Log(PBMessageType.Warning, "{0} of {1}", 2, "three");
				PBUtil.Log(new StackFrame(), PBMessageType.Error, "no file");
			});
			// The Log call is one line below the frame, hence +1; Warning prints as 0x00000010.
			string at = here.GetFileName() + "(" + (here.GetFileLineNumber() + 1) + ") 0x00000010 Comp/Ctx: ";
			Assert.Equal(new[] { at + "> 2 of three", at + "< 2 of three", "(0) 0x00000020 Comp/Ctx: > no file", "(0) 0x00000020 Comp/Ctx: < no file" }, lines);
		}

		[Fact]
		public void ScopeLoggerWritesItsEntryAndItsExitAtDispose()
		{
			PBLogger logger = new PBLogger(new PBComponent("Comp", "Key"), new PBContext("Ctx"));
			string[] lines = Logged(() =>
			{
				using (new PBScopeLogger("work.cs", 7, PBMessageType.Status, "Work", logger))
				{
					Write(logger);
				}
			});
			string[] scope = Scopes(PBMessageType.Error, "Comp/Ctx");
			// The scope's entry comes before the nested write and its exit after it; Status prints
			// as 0x00000008.
			Assert.Equal(new[] { "work.cs(7) 0x00000008 Comp/Ctx: > Work", scope[0], scope[1], "work.cs(7) 0x00000008 Comp/Ctx: < Work" }, lines);
		}

		[Fact]
		public void PBLocGivesTheCallersFileAndLine()
		{
			StackFrame here = new StackFrame(0, true);
			StackFrame loc = PBLocs.PBLoc();
			Assert.Equal(here.GetFileName(), loc.GetFileName());
			// PBLoc reports the line it was called from, one below here.
			Assert.Equal(here.GetFileLineNumber() + 1, loc.GetFileLineNumber());
		}

		[Fact]
		public void DisabledOrMaskingPartsHoldMessagesBack()
		{
			Action<PBComponent, PBContext, PBLogger>[] holds =
			{
				(cp, cx, lg) => cp.Enable(false),
				(cp, cx, lg) => cx.Enable(false),
				(cp, cx, lg) => lg.Enable(false),
				(cp, cx, lg) => cp.SetExclude(0x20),
				(cp, cx, lg) => cx.SetExclude(0x30),
				(cp, cx, lg) => lg.SetExclude(0x22),
			};
			// Each hold turns off one part or sets a mask with the Error bit 0x20; either is
			// enough to keep Write's lines out.
			foreach (Action<PBComponent, PBContext, PBLogger> hold in holds)
			{
				PBComponent component = new PBComponent("Comp", "Key", true, 0, PBOption.NoDefault);
				PBContext context = new PBContext("Ctx", true, 0, PBOption.NoDefault);
				PBLogger logger = new PBLogger(component, context);
				hold(component, context, logger);
				Assert.Empty(Logged(() => Write(logger)));
			}
		}
	}
}
