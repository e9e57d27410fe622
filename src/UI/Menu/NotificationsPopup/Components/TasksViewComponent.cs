/*
 * Lists tasks as rows of TasksCellComponent, newest first, rebuilding every row from its own list
 * whenever the data changes. Only the close callback acts: it hides the row, removes the task and
 * rebuilds. Row heights follow the title and body text, measured on the template cell.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Managers.Notifications;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.NotificationsPopup.Components {

    public class TasksViewComponent : ListViewComponent {

        private List<TaskInfo> items;
        
        [Header("Tasks View Component")]
        public float contentWidth = 450f;
        public float contentWidthFull = 475f;
        public float heightPadding = 60f;
        
        public TasksCellComponent GetFirst() {
            return this.GetItem<TasksCellComponent>(0);
        }
        
        public void SetError() {
            
            this.Hide();
            
        }

        public void SetData(List<TaskInfo> items) {

            // The copy is reversed so the last task in the source shows on top; AddItem inserts at
            // 0 to keep the same order.
            this.items = items.ToList();
            this.items.Reverse();
            this.UpdateData();

        }

        public void AddItem(TaskInfo item) {

            if (this.items == null) this.items = new List<TaskInfo>();
            this.items.Insert(0, item);
            this.UpdateData();

        }
        public override float GetRowHeight(int row) {

            var template = this.source as TasksCellComponent;
            var info = this.items[row];
            // Acceptable tasks are measured at the narrower width, e.g. 450 instead of 475 with
            // the defaults.
            var width = info is INotificationAcceptable ? this.contentWidth : this.contentWidthFull;
            return template.subject.GetContentHeight(info.GetTitle(), new Vector2(width, 0f)) +
                template.body.GetContentHeight(info.GetBody(), new Vector2(width, 0f)) +
                this.heightPadding;

        }

        public void UpdateData() {

            // UpdateData needs SetData or AddItem to have created the list first.
            this.SetItems<TasksCellComponent>(this.items.Count, (element, index) => {

                element.Show(false);

                var notification = this.items[index];
                element.SetInfo(notification,
                    () => {
                        
                    },
                    () => {
                        
                    },
                    () => {

                        element.Hide(() => {

                            // The task leaves the list after its hide animation, and the list
                            // is rebuilt so the row is dropped.
                            this.items.Remove(notification);
                            this.UpdateData();

                        });

                    });

            });
            
            this.Refresh(true);

        }

    }

}
