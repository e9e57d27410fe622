/*
 * Lets a single word typed at the console replay a stored binding: the command is rewritten only
 * when exactly one argument is given and a binding by that name exists.
 */
using System;

namespace MW2.Managers.Console.SubModules {
    [ Alias( "bp" ) ]
    public class BindPlay : SubModuleBase {

        public BindPlay() {
            
        }

        public override bool HasCommandRewrite(string[] args) {
                
            if (args.Length == 1) {

                var name = args[0];
                return ConsoleManager.instance.bind.Exists(name);
            
            }

            return false;

        }

        public override string OnCommandRewrite(string[] args) {

            if (args.Length == 1) {
                
                var name = args[0];
                return ConsoleManager.instance.bind.Play(name);
            
            }

            // The result is empty when the argument count is not one.
            return string.Empty;

        }

    }
    
}
