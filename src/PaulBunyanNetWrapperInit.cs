using System;
using System.Diagnostics;
using System.Resources;

namespace PrivaNo.PaulBunyan
{
	public partial class PBComponent
	{
		private void init(
			string ulNameStringId,
			ResourceManager hModule,
			string pwszMessageKey,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			init(PBUtil.ResolveResourceManager(hModule).GetString(ulNameStringId), pwszMessageKey, blEnable, ulExclude, pbOption);
		}

		private unsafe void init(
			string pwszName,
			string pwszMessageKey,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			CPBComponent* pcp = (CPBComponent*)Module.@new((uint)sizeof(CPBComponent));
			fixed (char* szName = pwszName, szMessageKey = pwszMessageKey)
			{
				m_pbComponent = Module.PBComponent(pcp, (ushort*)szName, (ushort*)szMessageKey, blEnable ? 1 : 0, ulExclude, (int)pbOption);
			}
		}

		///<summary>The native component; null for none</summary>
		public unsafe static explicit operator CPBComponent*(PBComponent pcp)
		{
			return pcp == null ? null : pcp.m_pbComponent;
		}
	}

	public partial class PBContext
	{
		private void init(
			string ulNameStringId,
			ResourceManager hModule,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			init(PBUtil.ResolveResourceManager(hModule).GetString(ulNameStringId), blEnable, ulExclude, pbOption);
		}

		private unsafe void init(
			string pwszName,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			CPBContext* pcx = (CPBContext*)Module.@new((uint)sizeof(CPBContext));
			fixed (char* szName = pwszName)
			{
				m_pbContext = Module.PBContext(pcx, (ushort*)szName, blEnable ? 1 : 0, ulExclude, (int)pbOption);
			}
		}

		///<summary>The native context; null for none</summary>
		public unsafe static explicit operator CPBContext*(PBContext pcx)
		{
			return pcx == null ? null : pcx.m_pbContext;
		}
	}

	public partial class PBLogger
	{
		private unsafe void init(
			PBComponent pcp,
			PBContext pcx,
			bool blEnable,
			uint ulExclude)
		{
			// A null component or context goes on as a null pointer: the native side then uses
			// the defaults.
			CPBLogger* pbl = (CPBLogger*)Module.@new((uint)sizeof(CPBLogger));
			m_pbLogger = Module.PBLogger(pbl, (tagPB_COMPONENT*)(CPBComponent*)pcp, (tagPB_CONTEXT*)(CPBContext*)pcx, blEnable ? 1 : 0, ulExclude);
		}

		///<summary>The native logger; null for none</summary>
		public unsafe static explicit operator CPBLogger*(PBLogger plgr)
		{
			return plgr == null ? null : plgr.m_pbLogger;
		}
	}

	public partial class PBScopeLogger
	{
		private unsafe void init(
			string pwszFile,
			uint ulLine,
			PBMessageType msgType,
			string pwszScope,
			PBLogger plgr)
		{
			m_file = NativeCopy(pwszFile);
			m_scope = NativeCopy(pwszScope);
			CPBScopeLogger* pbsl = (CPBScopeLogger*)Module.@new((uint)sizeof(CPBScopeLogger));
			m_pbScopeLogger = Module.PBScopeLogger(pbsl, (ushort*)m_file, ulLine, (uint)msgType, (ushort*)m_scope, (CPBLogger*)plgr);
		}

		private unsafe void release()
		{
			Module.PKGDisposeScopeLogger(m_pbScopeLogger, 1);
			Module.delete(m_file);
			Module.delete(m_scope);
		}

		/// <summary>
		/// A native UTF-16 copy of the string with its terminator; null copies as empty.
		/// </summary>
		private unsafe static void* NativeCopy(string text)
		{
			text = text ?? "";
			char* copy = (char*)Module.@new((uint)(text.Length + 1) * sizeof(char));
			for (int i = 0; i < text.Length; i++)
			{
				copy[i] = text[i];
			}
			copy[text.Length] = '\0';
			return copy;
		}
	}

	public partial class PBUtil
	{
		///<summary>Write the formatted message at the frame's file and line, through the defaults</summary>
		public static void Log(StackFrame frame, PBMessageType msgType, string fmtString, params object[] args)
		{
			// Written as the entry and exit of a scope that holds the text; a frame without file
			// info gives an empty file and line 0.
			format = String.Format(fmtString, args);
			using (new PBScopeLogger(frame.GetFileName(), (uint)frame.GetFileLineNumber(), msgType, format))
			{
			}
		}
	}
}
