// Stand-in for the window framework (UnityEngine.UI.Windows): flows between windows and function windows.
using System;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    public static class WindowSystemFlow {

        /// <summary>
        /// Opens T (the ids of the flow graph are only reported to onTransition), passing the parameters
        /// through onParametersPassCall and giving the instance to onInstance. With hide, the source window is
        /// hidden too: before T opens when hideWait is set, after otherwise (and only when T opened). Nothing loads headless, so async
        /// opens at once too.
        /// </summary>
        public static T DoFlow<T>(IFunctionIteration from, int fromId, int toId, bool hide, bool hideWait, Action<T> onParametersPassCall, Action<T> onInstance, bool async = false) where T : WindowBase {

            var source = from as WindowBase;
            T window = null;
            Action open = () => {

                window = WindowSystem.Show<T>(onInstance, null, onParametersPassCall);
                WindowSystem.OnDoTransition(0, fromId, toId, hide);

            };

            if (hide == true && hideWait == true && source != null) {

                source.Hide(open);

            } else {

                open();
                if (hide == true && source != null && window != null && source != window) source.Hide();

            }

            return window;

        }

    }

    /// <summary>The routes of a function window's return: the window and the index of the route taken.</summary>
    public class WindowRoutes {

        public IFunctionIteration window;
        public int index;

        public WindowRoutes(IFunctionIteration window, int index) {

            this.window = window;
            this.index = index;

        }

    }

}

namespace UnityEngine.UI.Windows.Plugins.Flow {

    using Action = System.Action;

    /// <summary>A link of the flow graph (the graph itself is not needed): its index is reported with the transition.</summary>
    public class AttachItem {

        public int index;

    }

    public static class FlowSystem {

        public static AttachItem GetAttachItem(int from, int to) {

            return new AttachItem() { index = 0 };

        }

    }

}
