using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.ApplicationServices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace ixvevo.npc.My {
    [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("MyTemplate", "8.0.0.0")]
    internal class MyApplication : ApplicationBase
    {
        [DebuggerNonUserCode()]
        public MyApplication() {
        }
    }
}
