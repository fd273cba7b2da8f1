/*
 * Exposes a native logging library to managed code. Module declares the native entry points, and
 * the wrapper classes keep raw pointers to native component, context, logger and scope-logger
 * objects. Components and contexts carry a name, an enable flag and an exclude bitmask. A logger
 * joins an optional component and context, and a scope logger records a file, line, message type
 * and scope name against an optional logger. Each wrapper's constructors fill in defaults and pass
 * everything to an init method. SetExclude and Enable forward to the matching native call on the
 * stored pointer, and ManagedWrapper wraps the runtime's initialize and terminate calls.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// Holds every native declaration the wrappers call, plus three small helpers that clear a native
/// object and optionally free it. All declarations use PreserveSig, so native return values come
/// back raw rather than being turned into exceptions. SuppressUnmanagedCodeSecurity skips the
/// runtime's security stack walk on each call.
/// </summary>
internal class Module
{
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int _DllMainCRTStartup(void* hinstDLL, uint fdwReason, void* lpReserved);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void Sleep(uint uMilliseconds);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int InterlockedExchange(int* target, int value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint GetCurrentThreadId();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void __CxxUnregisterExceptionObject(void* pExcepReg, int bUnknownSemantics);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint GetLastError();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxRegisterExceptionObject(void* pExcepReg, void* pUnknown);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void PBClearComponent(CPBComponent* pcp);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void PBClearContext(CPBContext* pcx);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static tagPB_CONTEXT* PBContextPB_CONTEXT(CPBContext* pcx);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static tagPB_COMPONENT* PBComponentPB_COMPONENT(CPBComponent* pcp);

	/// <summary>
	/// Takes the block to initialise as its first argument and returns a pointer of the same type.
	/// The remaining arguments mirror the managed PBContext constructor parameters, with the enable
	/// flag as 0 or 1 and the option as an int.
	/// </summary>
	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SpecialName]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CPBContext* PBContext(CPBContext* pcx, ushort* szName, int blEnable, uint ulExclude, int pbo);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SpecialName]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CPBComponent* PBComponent(CPBComponent* pcp, ushort* szName, ushort* szMessageKey, int blEnable, uint ulExclude, int pbo);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __CxxQueryExceptionSize();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxDetectRethrow(void* ppExcepRecord);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int __CxxExceptionFilter(void* ppExcepRecord, void* pExcepReg, int bDetermineIfRethrow, void* pExSimple);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static uint PBGetFailCount();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void PBSetComponentW(tagPB_COMPONENT* pcp, ushort* szName, ushort* szMessageKey, int blEnable, uint ulExclude);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void PBSetContextW(tagPB_CONTEXT* pcx, ushort* szName, int blEnable, uint ulExclude);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static tagPB_COMPONENT* PBSetDefaultComponent(tagPB_COMPONENT* pcp, int iOption);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static tagPB_CONTEXT* PBSetDefaultContext(tagPB_CONTEXT* pcx, int iOption);

	/// <summary>
	/// This is the native allocation pair. The PBClear helpers and PKGDisposeScopeLogger helper
	/// below free their blocks through delete, so memory passed to them must come from the same
	/// native allocator.
	/// </summary>
	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* @new(uint dwBytes);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void delete(void* pBlock);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void SetExcludeW(CPBComponent* pcp, ushort* szExclude);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void SetUnexcludeW(CPBComponent* pcp, ushort* szInclude);

	/// <summary>
	/// PBSetExclude is overloaded on pointer type, and EntryPoint binds each overload to a
	/// different native export. This one takes a component; the context overload further down binds
	/// to PBSetExcludeContext.
	/// </summary>
	[DllImport("pbnative", EntryPoint = "PBSetExcludeComponent")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint PBSetExclude(CPBComponent* pcp, uint ulExclude);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PBEnableComponent(CPBComponent* pcp, int blEnable);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void SetExcludeW(CPBContext* pcx, ushort* szExclude);

	[DllImport("pbnative", EntryPoint = "PBSetExcludeContext")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint PBSetExclude(CPBContext* pcx, uint ulExclude);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PBEnableContext(CPBContext* pcx, int blEnable);

	/// <summary>
	/// Builds a native logger from raw component and context struct pointers rather than from the
	/// managed wrappers, together with an enable flag and an exclude mask.
	/// </summary>
	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SpecialName]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CPBLogger* PBLogger(CPBLogger* pbl, tagPB_COMPONENT* pcp, tagPB_CONTEXT* pcx, int blEnable, uint ulExclude);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static uint PBLoggerSetExclude(CPBLogger* pbl, uint ulExclude);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int PBLoggerEnable(CPBLogger* pbl, int blEnable);

	/// <summary>
	/// Records the source file, line, message type and scope name for a native scope logger,
	/// optionally bound to a logger. PKGDisposeScopeLogger is its matching teardown.
	/// </summary>
	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SpecialName]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static CPBScopeLogger* PBScopeLogger(CPBScopeLogger* pbsl, ushort* szFile, uint ulLine, uint ulMessageType, ushort* szScope, CPBLogger* pbl);

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void PKGDisposeScopeLogger(CPBScopeLogger* pbsl);

	/// <summary>
	/// Initializes the native runtime. ManagedWrapper.minitialize wraps this call, and
	/// __crt_dll_terminate below is wrapped by mterminate.
	/// </summary>
	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __crt_dll_initialize();

	[DllImport("pbnative")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int __crt_dll_terminate();

	/// <summary>
	/// Returns 1 for every reason code without doing any work. A nonzero value reports success
	/// under the Windows DLL entry convention.
	/// </summary>
	public static unsafe int DllMain(HINSTANCE__* hModule, uint dwReason, void* lpvReserved)
	{
		return 1;
	}

	/// <summary>
	/// Clears the native component, then frees its memory only when bit 0 of flags is set. For
	/// example, flags 1 clears and frees the block, while flags 0 clears it and leaves the memory
	/// with the caller. The same address is returned either way, so it must not be dereferenced
	/// after a freeing call.
	/// </summary>
	public unsafe static void* PBClearComponent(CPBComponent* pcp, uint flags)
	{
		PBClearComponent(pcp);
		if ((flags & 1u) != 0u)
		{
			delete(pcp);
		}
		return pcp;
	}

	/// <summary>
	/// Works like the component helper above for a native context: it always clears, frees only
	/// when flags has bit 0 set, and returns the original pointer.
	/// </summary>
	public unsafe static void* PBClearContext(CPBContext* pcx, uint flags)
	{
		PBClearContext(pcx);
		if ((flags & 1u) != 0u)
		{
			delete(pcx);
		}
		return pcx;
	}

	/// <summary>
	/// Disposes the native scope logger and frees its block only when flags has bit 0 set. The
	/// returned pointer is dangling in that case.
	/// </summary>
	public unsafe static void* PKGDisposeScopeLogger(CPBScopeLogger* pbsl, uint flags)
	{
		PKGDisposeScopeLogger(pbsl);
		if ((flags & 1u) != 0u)
		{
			delete(pbsl);
		}
		return pbsl;
	}
}

namespace PrivaNo.PaulBunyan {
	///<summary>Wrapper class for initializing and terminating Paul Bunyan</summary>
	public class ManagedWrapper
	{
		///<summary>Initialize the Paul Bunyan library</summary>
		public unsafe static int minitialize()
		{
			// The result starts at 1 but is always overwritten, either by the native result or by
			// 0 after an exception.
			int retval = 1;
			try
			{
				retval = Module.__crt_dll_initialize();
			}
			catch(System.Exception e)
			{
				// Any exception is reported only by printing its message to the console. The
				// caller sees just the 0 return value.
				Console.WriteLine( e.Message );
				retval = 0;
			}
			return retval;
		}

		///<summary>Terminate the Paul Bunyan library</summary>
		public unsafe static int mterminate()
		{
			int retval = 1;
			try
			{
				// Forwards the native terminate result unchanged; the failure handling matches
				// minitialize.
				retval = Module.__crt_dll_terminate();
			}
			catch(System.Exception e)
			{
				Console.WriteLine( e.Message );
				retval = 0;
			}
			return retval;
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>This class wraps the PBComponent object for Paul Bunyan logging calls.</summary>
	public partial class PBComponent
	{
		/// <summary>
		/// Raw pointer to the native component that SetExclude and Enable operate on. Other
		/// instances read it directly in the copy constructors.
		/// </summary>
		private unsafe CPBComponent* m_pbComponent;

		///<summary>Initialize from an existing PBComponent</summary>
		public unsafe PBComponent(
			tagPB_COMPONENT* pcp,
			PBOption pbOption)
		{
			// The name and the message key are read as null-terminated UTF-16 strings from the
			// native struct's two buffers.
			string name = new string(pcp->szName);
			string key = new string(pcp->szMessageKey);
			int blEnable;
			// Collapses any nonzero native flag to 1 before it becomes a bool. A stored value of
			// 5, for example, yields true.
			if (pcp->blEnable == 0)
			{
				blEnable = 0;
			}
			else
			{
				blEnable = 1;
			}
			uint ulExclude = pcp->ulExclude;
			// Only copied values reach init, and pcp is not kept. The wrapper therefore holds no
			// reference to the source struct, which must be non-null and have null-terminated name
			// and key buffers.
			init(name, key, blEnable != 0, ulExclude, pbOption);
		}

		///<summary>Initialize from an existing PBComponent</summary>
		public unsafe PBComponent(
			tagPB_COMPONENT* pcp)
		{
			// Does the same as the constructor above, but with PBOption.ModuleDefault as the
			// option.
			string name = new string(pcp->szName);
			string key = new string(pcp->szMessageKey);
			int blEnable;
			if (pcp->blEnable == 0)
			{
				blEnable = 0;
			}
			else
			{
				blEnable = 1;
			}
			uint ulExclude = pcp->ulExclude;
			init(name, key, blEnable != 0, ulExclude, PBOption.ModuleDefault);
		}

		/// ------------
		/// Constructors
		/// ------------
		
		///<summary>Initialize from an existing PBComponent</summary>
		public unsafe PBComponent(
			PBComponent pcp,
			PBOption pbOption)
		{
			// Reads the private native pointer of another wrapper, so pcp must be non-null and
			// already initialised. Otherwise this dereference fails.
			string name = new string(pcp.m_pbComponent->szName);
			string key = new string(pcp.m_pbComponent->szMessageKey);
			int blEnable;
			if (pcp.m_pbComponent->blEnable == 0)
			{
				blEnable = 0;
			}
			else
			{
				blEnable = 1;
			}
			uint ulExclude = pcp.m_pbComponent->ulExclude;
			init(name, key, blEnable != 0, ulExclude, pbOption);
		}

		///<summary>Initialize from an existing PBComponent</summary>
		public unsafe PBComponent(
			PBComponent pcp)
		{
			string name = new string(pcp.m_pbComponent->szName);
			string key = new string(pcp.m_pbComponent->szMessageKey);
			int blEnable;
			if (pcp.m_pbComponent->blEnable == 0)
			{
				blEnable = 0;
			}
			else
			{
				blEnable = 1;
			}
			uint ulExclude = pcp.m_pbComponent->ulExclude;
			init(name, key, blEnable != 0, ulExclude, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBComponent with 6 properties</summary>
		public PBComponent(
			string ulNameStringId,
			ResourceManager hModule,
			string pwszMessageKey,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			// In these overloads the name is a resource identifier looked up through the
			// ResourceManager, not a literal name.
			init(ulNameStringId, hModule, pwszMessageKey, blEnable, ulExclude, pbOption);
		}

		///<summary>Initialize the PBComponent with 5 properties</summary>
		public PBComponent(
			string ulNameStringId,
			ResourceManager hModule,
			string pwszMessageKey,
			bool blEnable,
			uint ulExclude)
		{
			init(ulNameStringId, hModule, pwszMessageKey, blEnable, ulExclude, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBComponent with 4 properties</summary>
		public PBComponent(
			string ulNameStringId,
			ResourceManager hModule,
			string pwszMessageKey,
			bool blEnable)
		{
			// Overloads that leave out trailing arguments fill in defaults: exclude 0, option
			// ModuleDefault, and enabled true when the flag is also omitted.
			init(ulNameStringId, hModule, pwszMessageKey, blEnable, 0, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBComponent with 3 properties</summary>
		public PBComponent(
			string ulNameStringId,
			ResourceManager hModule,
			string pwszMessageKey)
		{
			init(ulNameStringId, hModule, pwszMessageKey, true, 0, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBComponent with 5 properties</summary>
		public PBComponent(
			string pwszName,
			string pwszMessageKey,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			// These overloads take the name and message key as literal strings and apply the same
			// defaults as the resource-based ones.
			init(pwszName, pwszMessageKey, blEnable, ulExclude, pbOption);
		}

		///<summary>Initialize the PBComponent with 4 properties</summary>
		public PBComponent(
			string pwszName,
			string pwszMessageKey,
			bool blEnable,
			uint ulExclude)
		{
			init(pwszName, pwszMessageKey, blEnable, ulExclude, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBComponent with 3 properties</summary>
		public PBComponent(
			string pwszName,
			string pwszMessageKey,
			bool blEnable)
		{
			init(pwszName, pwszMessageKey, blEnable, 0, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBComponent with 2 properties</summary>
		public PBComponent(
			string pwszName,
			string pwszMessageKey)
		{
			init(pwszName, pwszMessageKey, true, 0, PBOption.ModuleDefault);
		}

		///<summary>Specify an exclude bitmask for the PBComponent</summary>
		public unsafe uint SetExclude( 
			uint ulExclude )
		{
			// Returns whatever the native setter reports and adds no checking of its own.
			return Module.PBSetExclude(m_pbComponent, ulExclude);
		}

		///<summary>Reset the exclude bitmask for the PBComponent</summary>
		public unsafe uint SetExclude()
		{
			// Passing 0 clears every exclude bit.
			return Module.PBSetExclude(m_pbComponent, 0);
		}

		///<summary>Enable or disable the Paul Bunyan Component</summary>
		public unsafe bool Enable( 
			bool blEnable )
		{
			// Maps the bool to 1 or 0 for the native call, and any nonzero native result back to
			// true.
			return Module.PBEnableComponent(m_pbComponent, blEnable ? 1 : 0) != 0;
		}

		///<summary>Enable the Paul Bunyan Component</summary>
		public unsafe bool Enable()
		{
			return Module.PBEnableComponent(m_pbComponent, 1) != 0;
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>This class wrappers the PBContext object for Paul Bunyan logging calls.</summary>
	public partial class PBContext
	{
		/// <summary>
		/// Raw pointer to the native context that the copy constructors read and that SetExclude
		/// and Enable pass to native code.
		/// </summary>
		private unsafe CPBContext* m_pbContext;

		///<summary>Initialize from an existing PBContext</summary>
		public unsafe PBContext(PBContext pcx, PBOption pbOption)
		{
			// Reads the context name from the native struct's name buffer as a null-terminated
			// UTF-16 string; a context has no message key, so there is no second string.
			string name = new string(pcx.m_pbContext->szName);
			int blEnable;
			// Normalises any nonzero native flag to 1, exactly as the component copy constructors
			// do.
			if (pcx.m_pbContext->blEnable == 0)
			{
				blEnable = 0;
			}
			else
			{
				blEnable = 1;
			}
			uint ulExclude = pcx.m_pbContext->ulExclude;
			init(name, blEnable != 0, ulExclude, pbOption);
		}

		///<summary>Initialize from an existing PBContext</summary>
		public unsafe PBContext(PBContext pcx)
		{
			// Same copy as the constructor above, but defaulting the option to
			// PBOption.ModuleDefault. pcx must be non-null and initialised.
			string name = new string(pcx.m_pbContext->szName);
			int blEnable;
			if (pcx.m_pbContext->blEnable == 0)
			{
				blEnable = 0;
			}
			else
			{
				blEnable = 1;
			}
			uint ulExclude = pcx.m_pbContext->ulExclude;
			init(name, blEnable != 0, ulExclude, PBOption.ModuleDefault);
		}

		/// ------------
		/// Constructors
		/// ------------

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string ulNameStringId,
			ResourceManager hModule,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			// The resource-based overloads resolve the context name through the ResourceManager
			// using the given identifier.
			init(ulNameStringId, hModule, blEnable, ulExclude, pbOption);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string ulNameStringId,
			ResourceManager hModule,
			bool blEnable,
			uint ulExclude)
		{
			init(ulNameStringId, hModule, blEnable, ulExclude, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string ulNameStringId,
			ResourceManager hModule,
			bool blEnable)
		{
			init(ulNameStringId, hModule, blEnable, 0, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string ulNameStringId,
			ResourceManager hModule)
		{
			// With only a name and resource manager given, the context is enabled, excludes
			// nothing, and uses ModuleDefault.
			init(ulNameStringId, hModule, true, 0, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string pwszName,
			bool blEnable,
			uint ulExclude,
			PBOption pbOption)
		{
			// Literal-name overloads follow the same default chain as the resource-based ones.
			init(pwszName, blEnable, ulExclude, pbOption);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string pwszName,
			bool blEnable,
			uint ulExclude)
		{
			init(pwszName, blEnable, ulExclude, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string pwszName,
			bool blEnable)
		{
			init(pwszName, blEnable, 0, PBOption.ModuleDefault);
		}

		///<summary>Initialize the PBContext</summary>
		public PBContext(
			string pwszName)
		{
			init(pwszName, true, 0, PBOption.ModuleDefault);
		}

		///<summary>Apply an exclude bitmask to the PBContext</summary>
		public unsafe uint SetExclude(
			uint ulExclude )
		{
			// Calls the context overload of PBSetExclude, which binds to the PBSetExcludeContext
			// export.
			return Module.PBSetExclude(m_pbContext, ulExclude);
		}

		///<summary>Reset the exclude bitmask of the PBContext</summary>
		public unsafe uint SetExclude()
		{
			// Resets the context's exclude mask by passing 0.
			return Module.PBSetExclude(m_pbContext, 0);
		}

		///<summary>Enable or disable the PBContext</summary>
		public unsafe bool Enable( 
			bool blEnable )
		{
			// Converts the bool to 1 or 0 on the way in, and reports true for any nonzero native
			// result.
			return Module.PBEnableContext(m_pbContext, blEnable ? 1 : 0) != 0;
		}

		///<summary>Enable the PBContext</summary>
		public unsafe bool Enable()
		{
			return Module.PBEnableContext(m_pbContext, 1) != 0;
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>This class supplies stack frames that carry source location information</summary>
	public class PBLocs
	{
		///<summary>Initialize the location stack frame</summary>
		public static StackFrame PBLoc()
		{
			// A skip count of 1 gives the caller's frame; true asks the runtime to capture file and
			// line info, which is only present when debug symbols are available.
			return new StackFrame(1, true);
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>This library class is just a managed wrapper for the Paul Bunyan logger</summary>
	public partial class PBLogger
	{
		/// <summary>
		/// Raw pointer to the native logger that SetExclude and Enable forward to.
		/// </summary>
		private unsafe CPBLogger* m_pbLogger;

		/// ------------
		/// Constructors
		/// ------------

		///<summary>Initialize the PBLogger object</summary>
		public PBLogger(
			PBComponent pcp,
			PBContext pcx,
			bool blEnable,
			uint ulExclude)
		{
			// Every constructor passes its arguments to init. Omitted trailing values default to
			// enabled true and exclude 0.
			init(pcp, pcx, blEnable, ulExclude);
		}

		///<summary>Initialize the PBLogger object</summary>
		public PBLogger(
			PBComponent pcp,
			PBContext pcx,
			bool blEnable)
		{
			init(pcp, pcx, blEnable, 0);
		}

		///<summary>Initialize the PBLogger object</summary>
		public PBLogger(
			PBComponent pcp,
			PBContext pcx)
		{
			init(pcp, pcx, true, 0);
		}

		///<summary>Initialize the PBLogger object</summary>
		public PBLogger(
			PBComponent pcp)
		{
			// Passes null for the context, and the parameterless constructor below passes null for
			// both. How null is handled is left to init.
			init(pcp, null, true, 0);
		}

		///<summary>Initialize the PBLogger object</summary>
		public PBLogger()
		{
			init(null, null, true, 0);
		}

		///<summary>Apply an exclude bitmask to the PBLogger</summary>
		public unsafe uint SetExclude( 
			uint ulExclude )
		{
			// The logger has its own exclude setter and does not share PBSetExclude with
			// components and contexts.
			return Module.PBLoggerSetExclude(m_pbLogger, ulExclude);
		}

		///<summary>Reset the exclude bitmask of the PBLogger</summary>
		public unsafe uint SetExclude()
		{
			return Module.PBLoggerSetExclude(m_pbLogger, 0);
		}

		///<summary>Enable or disable the PBLogger</summary>
		public unsafe bool Enable( 
			bool blEnable )
		{
			// Converts the bool to 1 or 0 on the way in, and any nonzero native result back to
			// true.
			return Module.PBLoggerEnable(m_pbLogger, blEnable ? 1 : 0) != 0;
		}

		///<summary>Enable the PBLogger</summary>
		public unsafe bool Enable()
		{
			return Module.PBLoggerEnable(m_pbLogger, 1) != 0;
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>This class has utility functions for using PaulBunyan</summary>
	public partial class PBUtil
	{
		private static string format;
		/// <summary>
		/// Scales its argument by one thousandth; for example, 2500 becomes 2.5.
		/// </summary>
		private static float NeedAFloatingPointOperation(
		        float someValue)
		{
		        return someValue * 0.001f;
		}
	
		/// <summary>
		/// Converts the wrapper to its native component pointer, then reinterprets it as the struct
		/// pointer the native setter expects. The native return value is discarded.
		/// </summary>
		public unsafe static void SetDefaultComponent(
			PBComponent pcp,
			int iOption)
		{
			Module.PBSetDefaultComponent((tagPB_COMPONENT*)(CPBComponent*)pcp, iOption);
		}

		/// <summary>
		/// Applies the same two-step pointer conversion for a context and also drops the native
		/// result.
		/// </summary>
		public unsafe static void SetDefaultContext(
			PBContext pcx,
			int iOption)
		{
			Module.PBSetDefaultContext((tagPB_CONTEXT*)(CPBContext*)pcx, iOption);
		}
	
		/// <summary>
		/// A skip count of 1 records the frame of Log's caller rather than Log itself. That frame
		/// is then passed with the message type, format string and arguments to the overload that
		/// takes a frame.
		/// </summary>
		public static void Log(PBMessageType msgType, string fmtString, params object[] args)
		{
			Log(new StackFrame(1, true), msgType, fmtString, args);
		}

		public static ResourceManager ResolveResourceManager(ResourceManager rm)
		{
			// A null resource manager is replaced here, so callers always get a non-null instance
			// back. A non-null argument is returned unchanged.
			if(rm == null)
			{
				// Builds a manager whose base name and assembly come from the System.String type.
				// Lookups therefore go to that assembly's resources.
				rm = new ResourceManager(typeof(string));
			}

			return rm;
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>This object allows you to output information as the code runs.</summary>
	public partial class PBScopeLogger : IDisposable
	{
		/// <summary>
		/// Pointer to the native scope logger. Dispose passes through release, which handles this
		/// object's teardown.
		/// </summary>
		private unsafe CPBScopeLogger* m_pbScopeLogger;
		/// <summary>
		/// Raw pointers kept alongside the native scope logger for the scope and file values given
		/// at construction.
		/// </summary>
		private unsafe void* m_scope;
		private unsafe void* m_file;

		///<summary>Initialize the PBScopeLogger</summary>
		public PBScopeLogger(
			string pwszFile,
			uint ulLine,
			PBMessageType msgType,
			string pwszScope,
			PBLogger plgr)
		{
			init(pwszFile, ulLine, msgType, pwszScope, plgr);
		}

		///<summary>Initialize the PBScopeLogger</summary>
		public PBScopeLogger(
			string pwszFile,
			uint ulLine,
			PBMessageType msgType,
			string pwszScope)
		{
			init(pwszFile, ulLine, msgType, pwszScope, null);
		}

		/// <summary>
		/// Virtual, so subclasses can extend teardown. It lets the scope logger sit in a using
		/// block, so release runs when the block exits.
		/// </summary>
		public virtual void Dispose()
		{
			release();
		}
	}
}

namespace PrivaNo.PaulBunyan
{
	///<summary>Constants to designate the message type</summary>
	public enum PBMessageType
	{
		/// <summary>
		/// Every value except Invalid is a distinct single bit, so values can be combined and
		/// tested as masks. For example, Error 0x20 OR Warning 0x10 gives 0x30.
		/// </summary>
		Invalid = 0x00000000,
		UserDefined = 0x00010000,
		Internal = 0x00008000,
		Comment = 0x00004000,
		RegressionTest = 0x00000080,
		Bug = 0x00000040,
		Error = 0x00000020,
		Warning = 0x00000010,
		Informational = 0x00000004,
		Verbose = 0x00000002,
		/// <summary>
		/// Status is 0x8, which falls between Informational and Warning numerically even though it
		/// is declared last.
		/// </summary>
		Status = 0x00000008
	}

	///<summary>Which defaults to use with this PBObject</summary>
	public enum PBOption
	{
		/// <summary>
		/// These numeric values are what appear when an option is converted to an int.
		/// ThreadDefault is 1 and ModuleDefault is 2, despite the order in which they are declared.
		/// </summary>
		NoDefault = 0,
		ModuleDefault = 2,
		ThreadDefault = 1
	}
}
