/*
 * Stand-in for NetProxy4LibTool.dll, the maker's native account and licence client; it is not that
 * client. Built with gcc as libNetProxy4LibTool.so beside LBExternalApplication.dll, where Mono finds
 * it for the plug-in's DllImport("NetProxy4LibTool.dll"). Only the functions UserInfo calls, with the
 * signatures of its DllImports (cdecl; a C# bool is a 4-byte int). It holds no account and reaches no
 * network, and CheckCertFile always refuses: the licence check stays in force.
 */
#include <stddef.h>

int StartNetService(const char *szVersion)
{
    (void)szVersion;
    return 1;
}

void StartMsgService(void)
{
}

void CheckUpdate4App(int bCheckByManual)
{
    (void)bCheckByManual;
}

int ShowChangeAccountDlg(void)
{
    return 0;
}

int OpenHyperLink(int nLinkType)
{
    (void)nLinkType;
    return 0;
}

int OnAccBarCustomMsg(void *wparam, void *lparam)
{
    (void)wparam;
    (void)lparam;
    return 0;
}

void *CreateHideWndForRevit(void)
{
    return NULL;
}

/* No licence is ever granted here. */
int CheckCertFile(const char *szVersion)
{
    (void)szVersion;
    return 0;
}

void Logout(void)
{
}
