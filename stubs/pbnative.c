/*
 * Stand-in for the native Paul Bunyan logging library, which can't be had here. It holds only the
 * functions that the wrapper binds with DllImport in Module, and writes one line for each scope entry
 * and exit: "FILE(LINE) TYPE COMPONENT/CONTEXT: > SCOPE", and "<" at exit. The lines go to the file
 * named by the environment variable PBLOG (appended to), else to standard error.
 * Built by gcc into libpbnative.so beside the assemblies that use it.
 */
#include <stdio.h>
#include <stdlib.h>

typedef unsigned short WCHAR;

typedef struct { WCHAR szName[64]; WCHAR szMessageKey[64]; int blEnable; unsigned ulExclude; } PB_COMPONENT;
typedef struct { WCHAR szName[64]; int blEnable; unsigned ulExclude; } PB_CONTEXT;
typedef struct { PB_COMPONENT *pcp; PB_CONTEXT *pcx; int blEnable; unsigned ulExclude; } PB_LOGGER;
typedef struct { const WCHAR *szFile; unsigned ulLine; unsigned ulMessageType; const WCHAR *szScope; PB_LOGGER *pbl; } PB_SCOPE_LOGGER;

enum { NO_DEFAULT = 0, THREAD_DEFAULT = 1, MODULE_DEFAULT = 2 };

static FILE *output;
static PB_COMPONENT *moduleComponent;
static PB_CONTEXT *moduleContext;
static __thread PB_COMPONENT *threadComponent;
static __thread PB_CONTEXT *threadContext;

int __crt_dll_initialize(void)
{
	const char *path = getenv("PBLOG");
	output = path ? fopen(path, "a") : stderr;
	return output != NULL;
}

int __crt_dll_terminate(void)
{
	if (output && output != stderr)
		fclose(output);
	output = NULL;
	return 1;
}

void *new(unsigned dwBytes)
{
	return calloc(1, dwBytes);
}

void delete(void *pBlock)
{
	free(pBlock);
}

/* Sets the module's or the calling thread's default, as the option says, and returns the previous one. */
static void *setDefault(void **module, void **thread, void *object, int iOption)
{
	void **current = iOption == MODULE_DEFAULT ? module : iOption == THREAD_DEFAULT ? thread : NULL;
	void *previous = current ? *current : NULL;
	if (current)
		*current = object;
	return previous;
}

PB_COMPONENT *PBSetDefaultComponent(PB_COMPONENT *pcp, int iOption)
{
	return setDefault((void **)&moduleComponent, (void **)&threadComponent, pcp, iOption);
}

PB_CONTEXT *PBSetDefaultContext(PB_CONTEXT *pcx, int iOption)
{
	return setDefault((void **)&moduleContext, (void **)&threadContext, pcx, iOption);
}

/* Copies 63 chars at most, then 0; null copies as empty. */
static void copyName(WCHAR *to, const WCHAR *from)
{
	int i = 0;
	for (; from && from[i] && i < 63; i++)
		to[i] = from[i];
	to[i] = 0;
}

PB_COMPONENT *PBComponent(PB_COMPONENT *pcp, const WCHAR *szName, const WCHAR *szMessageKey, int blEnable, unsigned ulExclude, int pbo)
{
	copyName(pcp->szName, szName);
	copyName(pcp->szMessageKey, szMessageKey);
	pcp->blEnable = blEnable;
	pcp->ulExclude = ulExclude;
	PBSetDefaultComponent(pcp, pbo);
	return pcp;
}

PB_CONTEXT *PBContext(PB_CONTEXT *pcx, const WCHAR *szName, int blEnable, unsigned ulExclude, int pbo)
{
	copyName(pcx->szName, szName);
	pcx->blEnable = blEnable;
	pcx->ulExclude = ulExclude;
	PBSetDefaultContext(pcx, pbo);
	return pcx;
}

PB_LOGGER *PBLogger(PB_LOGGER *pbl, PB_COMPONENT *pcp, PB_CONTEXT *pcx, int blEnable, unsigned ulExclude)
{
	pbl->pcp = pcp;
	pbl->pcx = pcx;
	pbl->blEnable = blEnable;
	pbl->ulExclude = ulExclude;
	return pbl;
}

/* Each setter stores the new flag or mask and returns the previous one. */
#define SWAP(field, value) do { __typeof__(field) previous = field; field = value; return previous; } while (0)

int PBEnableComponent(PB_COMPONENT *pcp, int blEnable) { SWAP(pcp->blEnable, blEnable); }
int PBEnableContext(PB_CONTEXT *pcx, int blEnable) { SWAP(pcx->blEnable, blEnable); }
int PBLoggerEnable(PB_LOGGER *pbl, int blEnable) { SWAP(pbl->blEnable, blEnable); }
unsigned PBSetExcludeComponent(PB_COMPONENT *pcp, unsigned ulExclude) { SWAP(pcp->ulExclude, ulExclude); }
unsigned PBSetExcludeContext(PB_CONTEXT *pcx, unsigned ulExclude) { SWAP(pcx->ulExclude, ulExclude); }
unsigned PBLoggerSetExclude(PB_LOGGER *pbl, unsigned ulExclude) { SWAP(pbl->ulExclude, ulExclude); }

static void writeUtf8(FILE *file, const WCHAR *text)
{
	for (; text && *text; text++) {
		unsigned c = *text;
		if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
		if (c < 0x80)
			fputc(c, file);
		else if (c < 0x800)
			fprintf(file, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			fprintf(file, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else
			fprintf(file, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
}

/* Writes the line where the logger, its component and its context are enabled and mask none of the type's bits. */
static void writeScope(const PB_SCOPE_LOGGER *pbsl, char mark)
{
	static const PB_LOGGER defaults = { NULL, NULL, 1, 0 };
	const PB_LOGGER *pbl = pbsl->pbl ? pbsl->pbl : &defaults;
	const PB_COMPONENT *pcp = pbl->pcp ? pbl->pcp : threadComponent ? threadComponent : moduleComponent;
	const PB_CONTEXT *pcx = pbl->pcx ? pbl->pcx : threadContext ? threadContext : moduleContext;
	unsigned type = pbsl->ulMessageType;
	FILE *file = output ? output : stderr;
	if (!pbl->blEnable || (pbl->ulExclude & type) || (pcp && (!pcp->blEnable || (pcp->ulExclude & type)))
		|| (pcx && (!pcx->blEnable || (pcx->ulExclude & type))))
		return;
	writeUtf8(file, pbsl->szFile);
	fprintf(file, "(%u) 0x%08X ", pbsl->ulLine, type);
	writeUtf8(file, pcp ? pcp->szName : NULL);
	fputc('/', file);
	writeUtf8(file, pcx ? pcx->szName : NULL);
	fprintf(file, ": %c ", mark);
	writeUtf8(file, pbsl->szScope);
	fputc('\n', file);
	fflush(file);
}

PB_SCOPE_LOGGER *PBScopeLogger(PB_SCOPE_LOGGER *pbsl, const WCHAR *szFile, unsigned ulLine, unsigned ulMessageType, const WCHAR *szScope, PB_LOGGER *pbl)
{
	pbsl->szFile = szFile;
	pbsl->ulLine = ulLine;
	pbsl->ulMessageType = ulMessageType;
	pbsl->szScope = szScope;
	pbsl->pbl = pbl;
	writeScope(pbsl, '>');
	return pbsl;
}

void PKGDisposeScopeLogger(PB_SCOPE_LOGGER *pbsl)
{
	writeScope(pbsl, '<');
}
