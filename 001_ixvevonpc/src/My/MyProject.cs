/*
 * Exposes the Visual Basic My objects (computer, application, user and web services) as static
 * properties. Each property is backed by a ThreadSafeObjectProvider that creates its object only
 * when it is first read. The provider keeps that object in a ContextValue, so each thread or
 * request context gets its own instance rather than one shared object. MyWebServices is the
 * container that the MyGroupCollection attribute targets, and its create and dispose helpers hand
 * out or clear web-service proxy instances.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.MyServices.Internal;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ixvevo.npc.My {

    [HideModuleName(), GeneratedCode("MyTemplate", "8.0.0.0"), StandardModule()]
    internal sealed class MyProject
    {
        /// <summary>
        /// There is one provider per My object, and it is readonly, so every getter reads through
        /// the same provider and its per-context slot.
        /// </summary>
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
        private static readonly ThreadSafeObjectProvider<Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<Microsoft.VisualBasic.ApplicationServices.User>();
        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();

        [HelpKeyword("My.Computer")]
        internal static MyComputer Computer
        {
            [DebuggerHidden()]
            get
            {
                return m_ComputerObjectProvider.GetInstance;
            }
        }

        [HelpKeyword("My.Application")]
        internal static MyApplication Application
        {
            [DebuggerHidden()]
            get
            {
                return m_AppObjectProvider.GetInstance;
            }
        }

        [HelpKeyword("My.User")]
        internal static Microsoft.VisualBasic.ApplicationServices.User User
        {
            [DebuggerHidden()]
            get
            {
                return m_UserObjectProvider.GetInstance;
            }
        }

        [HelpKeyword("My.WebServices")]
        internal static MyWebServices WebServices
        {
            [DebuggerHidden()]
            get
            {
                return m_MyWebServicesObjectProvider.GetInstance;
            }
        }

        /// <summary>
        /// The attribute names the proxy base type and, as strings, the creator and disposer
        /// methods below; those strings must match the method names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class MyWebServices
        {
            [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Equals(object o)
            {
                return base.Equals(o);
            }

            [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Hides object.GetType with new, so a call through a MyWebServices reference reports
            /// MyWebServices itself.
            /// </summary>
            [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
            internal new Type GetType()
            {
                return typeof(MyWebServices);
            }

            [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString()
            {
                return base.ToString();
            }

            [DebuggerHidden()]
            private static T Create__Instance__<T>(T instance) where T : new()
            {
                // A non-null instance is reused as it is; only a null one is replaced by a fresh
                // T, and the new() constraint guarantees a parameterless constructor for that.
                if ((object)instance == null)
                {
                    return Activator.CreateInstance<T>();
                }
                return instance;
            }

            [DebuggerHidden()]
            private void Dispose__Instance__<T>(ref T instance)
            {
                // Clears the caller's variable through ref without disposing anything, so the next
                // Create__Instance__ call builds a new object.
                instance = default(T);
            }

            [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
            public MyWebServices()
            {
            }
        }

        [ComVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
        internal sealed class ThreadSafeObjectProvider<T> where T : new()
        {
            private readonly ContextValue<T> m_Context;

            /// <summary>
            /// Builds T at most once per context: a null slot is filled by
            /// Activator.CreateInstance, and later reads in the same context get that same object.
            /// </summary>
            internal T GetInstance
            {
                [DebuggerHidden()]
                get
                {
                    T instance = m_Context.Value;
                    if ((object)instance == null)
                    {
                        instance = Activator.CreateInstance<T>();
                        // Storing the new object back is what lets later reads reuse it; without
                        // this step, every read would create a fresh instance.
                        m_Context.Value = instance;
                    }
                    return instance;
                }
            }

            [DebuggerHidden(), EditorBrowsable(EditorBrowsableState.Never)]
            public ThreadSafeObjectProvider()
            {
                m_Context = new ContextValue<T>();
            }
        }
    }
}
