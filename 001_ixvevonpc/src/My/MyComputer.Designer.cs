using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.Devices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace ixvevo.npc.My {
    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyComputer : Computer
    {
        [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
        public MyComputer()
        {
        }
    }
}
