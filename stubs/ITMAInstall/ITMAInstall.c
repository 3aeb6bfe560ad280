/*
 * Stand-in for the native ITMAInstall.dll that DeploymentConstants imports. The real library is a
 * Windows DLL of the product that builds the Mac audit package and cannot be had here; this one
 * only prints which function was called and with what, so the managed code can run under Mono.
 */
#include <stdio.h>

void ITMAPopulateInitialServerURLs(const char *auditCfgIniFileName, const char *shareName)
{
    printf("ITMAPopulateInitialServerURLs(%s, %s)\n", auditCfgIniFileName, shareName);
    fflush(stdout);
}

void ITMAGenerateInitialMacAuditPackage(const char *auditCfgIniFileName, const char *shareName)
{
    printf("ITMAGenerateInitialMacAuditPackage(%s, %s)\n", auditCfgIniFileName, shareName);
    fflush(stdout);
}
