/*
 * List view for the editor console that reads row heights, texts and reusability from its
 * ConsoleScreen by row index. After the screen is set, or after a row is added with updateQueue
 * true, UpdateQueue reloads the data and scrolls toward the last row.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.EditorTools.Console.Components {

    public class ConsoleViewComponent : ListViewComponent {

        private ConsoleScreen screen;

        public override float GetRowHeight(int row) {
            
            return this.screen.GetQueueLineHeight(row);
            
        }

        public void SetScreen(ConsoleScreen screen) {
            
            this.screen = screen;
            this.UpdateQueue();
            
        }

        public void Add(bool updateQueue) {

            this.AddItem(this.OnItemCreated);
            // Passing false lets callers add several rows and reload once at the end.
            if (updateQueue == true) this.UpdateQueue();

        }

        private void OnItemCreated(IComponent element, int index) {
            
            var item = element as ConsoleCellComponent;

            var reusable = this.screen.IsReusable(index);
            
            item.SetScreen(this.screen);
            item.SetReusable(reusable);
            item.SetText(this.screen.GetQueueText(index));

        }

        public void UpdateQueue() {
            
            var count = this.screen.GetQueueCount();
            if (count > 0) {
                
                this.ReloadData();
                // The offset is the last row's position minus the view height, which brings the
                // end of the list into view. With no rows, nothing is reloaded.
                this.scrollY = 
                    this.GetScrollYForRow(count - 1) -
                    (this.transform as RectTransform).rect.height;
                
            }
            
        }

    }

}
