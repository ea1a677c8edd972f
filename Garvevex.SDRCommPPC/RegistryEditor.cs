using System;
using System.Windows.Forms;

namespace Garvevex.SDRCommPPC
{
    internal enum RootKeys : uint
    {
        ClassesRoot = 0x80000000,
        CurrentUser = 0x80000001,
        LocalMachine = 0x80000002,
        Users = 0x80000003
    }

    public enum RegistryValueKind
    {
        Unknown = 0, // Doesn't map to a RegistryKind
        String = 1, // REG_SZ: A null-terminated string
        ExpandString = 2, // REG_EXPAND_SZ: A null-terminated string that contains unexpanded references to environment variables.
        Binary = 3, // REG_BINARY: Binary data in any form.
        DWord = 4, // REG_DWORD: A 32-bit number.
        MultiString = 7
    }
}
