// The native library's objects, laid out as stubs/pbnative.c keeps them.

///<summary>A native component: name, message key, enable flag and exclude mask</summary>
public unsafe struct tagPB_COMPONENT
{
	public fixed char szName[64];
	public fixed char szMessageKey[64];
	public int blEnable;
	public uint ulExclude;
}

///<summary>The native component object, with the same layout as tagPB_COMPONENT</summary>
public unsafe struct CPBComponent
{
	public fixed char szName[64];
	public fixed char szMessageKey[64];
	public int blEnable;
	public uint ulExclude;
}

///<summary>A native context: name, enable flag and exclude mask</summary>
public unsafe struct tagPB_CONTEXT
{
	public fixed char szName[64];
	public int blEnable;
	public uint ulExclude;
}

///<summary>The native context object, with the same layout as tagPB_CONTEXT</summary>
public unsafe struct CPBContext
{
	public fixed char szName[64];
	public int blEnable;
	public uint ulExclude;
}

///<summary>A native logger; a null component or context stands for the defaults</summary>
public unsafe struct CPBLogger
{
	public tagPB_COMPONENT* pcp;
	public tagPB_CONTEXT* pcx;
	public int blEnable;
	public uint ulExclude;
}

///<summary>A native scope logger; the strings stay owned by the wrapper</summary>
public unsafe struct CPBScopeLogger
{
	public ushort* szFile;
	public uint ulLine;
	public uint ulMessageType;
	public ushort* szScope;
	public CPBLogger* pbl;
}

///<summary>The module handle given to DllMain</summary>
internal struct HINSTANCE__
{
}
