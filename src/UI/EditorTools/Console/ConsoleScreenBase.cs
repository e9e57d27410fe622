/*
 * Empty subclass of EditorToolsContainer that ConsoleScreen derives from.
 */
namespace MW2.UI.EditorTools.Console
{
    using MW2.UI.EditorTools;

    public class ConsoleScreenBase : EditorToolsContainer
    {

    }

}
