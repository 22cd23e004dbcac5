/* Stand-in for the native tax-device library GetSKSB.dll (a device, which can't be had here).
   It answers as the library does when no tax device is plugged in: type 0, no driver, no serial,
   count "00" (one digit per device kind). Built by GetSKSB.csproj into libGetSKSB.so, which Mono
   loads for [DllImport("GetSKSB.dll")]. */
int GetSKSBType(void) { return 0; }
int GetSKSBDriver(void) { return 0; }
const char *GetSKSBSN(int type) { (void)type; return ""; }
const char *GetSKSBCount(void) { return "00"; }
