/*
 * Runs an in-game console window with a command line, an output queue and command history. A
 * submitted line goes through AddLineCmd, which checks it with onCommandCheck, records it in
 * history and the queue, and passes it to onCommand, so Register must provide both delegates
 * before the first command. ConsoleViewComponent reads the rows back through GetQueueCount,
 * GetQueueText and GetQueueLineHeight. Output added while the container is hidden is pushed onto
 * messageStack, and ShowConsole flushes it. Unity exceptions show a border and play a sound, at
 * most once until letItBeShown is cleared.
 */
using MW2.Managers;
using UnityEngine.Extensions;
using UnityEngine.UI.Extensions;

namespace MW2.UI.EditorTools.Console
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Assets.Tools;
    using Database;
    using Gameplay;
    using MW2.UI.EditorTools;
    using MW2.UI.EditorTools.Console.Components;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Analytics;

    public class ConsoleScreen : ConsoleScreenBase
    {
        /// <summary>
        /// Public but excluded from Unity serialization; OnInit fills it from the Tag4 layout
        /// component.
        /// </summary>
        [global::System.NonSerialized]
        public TextComponent alwaysShownText;
        public Managers.AudioManager.State letItBeState;
        public bool letItBeShown;

        /// <summary>
        /// Buffers lines while the console is hidden. The stack returns them newest first, so
        /// ShowConsole reverses them.
        /// </summary>
        private Stack<string> messageStack = new Stack<string>();
        private TextComponent versionInfo;

        private Action<string> onCommand;
        private Func<string, bool> onCommandCheck;
        private Func<string, string> lineFactory;
        private InputFieldComponent commandLine;
        private ConsoleViewComponent commandQueue;
        private WindowLayoutElement queueContainer;
        private WindowLayoutElement container;
        /// <summary>
        /// Command history, oldest first. It stores raw command text, because reusable lines skip
        /// the color wrapping.
        /// </summary>
        private List<string> all = new List<string>();
        /// <summary>
        /// A value of -1 means the user is not browsing history; 0 means the newest entry.
        /// </summary>
        private int selectionIndex = -1;
        private bool lockEvents;
        private DecoratorComponent exceptionBorder;
        /// <summary>
        /// Frame of the last accepted command, used to block a second submission in the same frame.
        /// </summary>
        private int lastFrame;
        private List<string> queue = new List<string>();

        /// <summary>
        /// When true, lines added while the container is hidden go to messageStack instead of the
        /// queue.
        /// </summary>
        private bool updateOnShown = true;
        /// <summary>
        /// When positive, each visible line schedules removal of the oldest queued line after this
        /// many seconds.
        /// </summary>
        public float clearTime = -1f;
        public float heightPadding = 8f;

        public override void OnInit()
        {
            base.OnInit();

            // Wraps output lines in a white rich-text tag; for example, "ok" becomes
            // "<color=#fff>ok</color>".
            this.lineFactory = MemorizeTool.Create<string, string>((text) => string.Format("<color=#fff>{0}</color>", text));

            this.GetLayoutComponent(out this.exceptionBorder, LayoutTag.Tag6);

            this.GetLayoutComponent(out this.alwaysShownText, LayoutTag.Tag4);
            this.GetLayoutComponent(out this.versionInfo, LayoutTag.Tag5);
            this.versionInfo.SetText(ProductInfo.VERSION.ToString());
            this.GetLayoutComponent(out this.commandQueue, LayoutTag.Tag0);
            this.commandQueue.SetScreen(this);
            this.queueContainer = this.GetLayoutContainer(LayoutTag.Tag3);

            this.GetLayoutComponent(out this.commandLine, LayoutTag.Tag0);
            this.commandLine.SetCallbacks(null, text =>
            {
                // Sends analytics for any non-blank submission except a lone backtick. AddLineCmd
                // receives every submission and does its own filtering.
                if (string.IsNullOrEmpty(text.Trim()) == false && text.Trim() != "`")
                {
                    Analytics.SendEvent(this.windowId, "Command", text);
                }

                this.AddLineCmd(text);
            });

            this.container = this.GetLayoutContainer(LayoutTag.Tag1);

            this.letItBeState.OnLoad(null);
            this.letItBeShown = false;
            // Listens to Unity's global log, so an exception from anywhere can raise the border.
            Application.logMessageReceived += this.OnMessage;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.HideExceptionBorder();
            this.HideVersion();
        }

        /// <summary>
        /// Window state follows the console panel once that panel has been found.
        /// </summary>
        public override WindowObjectState GetState()
        {
            if (this.container == null) return base.GetState();
            return this.container.GetComponentState();
        }

        /// <summary>
        /// Clones the template line renderer's parent object and redraws the supplied data every
        /// frame until Stop is called.
        /// </summary>
        public class Graph
        {

            private UILineRenderer renderer;
            private float[] data;
            private float max;
            private bool stopped;

            public Graph(UILineRenderer renderer, float[] data, float max, Color color)
            {
                var go = renderer.transform.parent.gameObject;
                var go1 = global::UnityEngine.Object.Instantiate(go);
                go1.transform.SetParent(renderer.transform.parent.parent);
                go1.transform.localPosition = Vector3.zero;
                go1.transform.localScale = Vector3.one;
                this.data = data;
                this.max = max;
                this.renderer = go1.GetComponentInChildren<UILineRenderer>(true);
                this.renderer.color = color;
                go1.SetActive(true);
                this.stopped = false;
                // The coroutine runs on the cloned renderer, so destroying the clone also stops
                // it.
                this.renderer.StartCoroutine(this.Run());
            }

            public void Stop()
            {
                this.stopped = true;
                Destroy(this.renderer.transform.parent.gameObject);
            }

            public IEnumerator Run()
            {
                while (this.stopped == false)
                {
                    // Reads the caller's array each frame, so changes made in place show on the
                    // next frame. Values above max are clamped inside that array. For example, 5
                    // values give x = 0, 0.25, 0.5, 0.75, 1, and with max 60 a value of 30 plots
                    // at y = 0.5.
                    var data = this.data;
                    var points = new Vector2[data.Length];
                    var step = 1f / (points.Length-1);

                    for (var i = 0; i < data.Length; ++i)
                    {
                        if (data[i] > this.max) data[i] = this.max;
                        points[i] = new Vector2(step * i, data[i] / this.max);
                    }

                    if (this.renderer != null)
                    {
                        this.renderer.Points = points;
                    }

                    yield return null;
                }
            }

        }

        public Graph AddGraph(float[] data, float max, Color color)
        {
            // The template renderer is searched for under alwaysShownText, including inactive
            // children.
            var uiLineRenderer = this.alwaysShownText.GetComponentInChildren<UILineRenderer>(true);
            return new Graph(uiLineRenderer, data, max, color);
        }

        public string GetInputText()
        {

            return this.commandLine.GetText();
        }

        public void HideExceptionBorder()
        {
            this.exceptionBorder.Hide();
        }

        public void HideVersion()
        {
            this.versionInfo.Hide();
        }

        private void OnMessage(string condition, string stackTrace, LogType type)
        {
            // Only exceptions are handled. Earlier border tweens are cancelled before a new
            // 3-second tween hides the border. Afterwards letItBeShown blocks any further alerts.
            if (type != LogType.Exception) return;
            if (this.letItBeShown == true) return;
            if (this.exceptionBorder.IsVisibleSelf() == false)
            {
                this.exceptionBorder.Show();
                AudioManager.Play(this.letItBeState);

                TweenerGlobal.instance.removeTweens(this);
                // hide after some time
                TweenerGlobal.instance.addTween(this, 3f, 0f, 0f).tag(this).onComplete(this.HideExceptionBorder);
                this.letItBeShown = true;
            }
        }

        public void LateUpdate()
        {
            if (global::UnityEngine.Application.isPlaying == false) return;
            // While the console is shown, focus is returned to the command line in every frame
            // where it has lost it.
            if (this.container != null && this.container.GetComponentState() == WindowObjectState.Shown &&
                this.commandLine.HasFocus() == false)
            {
                this.Focus();
            }
        }

        public bool IsReusable(int row)
        {

            // A row counts as reusable when its text matches a history entry; command lines are
            // stored raw, and other output is wrapped, so only commands match.
            return this.all.Contains(this.queue[row]);
        }

        public string GetQueueText(int row)
        {
            return this.queue[row];
        }

        public float GetQueueLineHeight(int row)
        {
            var sourceCell = (this.commandQueue.source as ConsoleCellComponent);
            var text = this.GetQueueText(row);
            // Measures the row text with the source cell's button at the queue container's size,
            // then adds heightPadding.
            return sourceCell.buttonComponent.GetContentHeight(text, ((RectTransform)this.queueContainer.transform).rect.size) + this.heightPadding;
        }

        public int GetQueueCount()
        {

            return this.queue.Count;
        }

        /// <summary>
        /// Steps one entry back into older history, and undoes the step when it would go out of
        /// range. For example, with history [a,b,c], the first call shows "c" and the next shows
        /// "b".
        /// </summary>
        public void MovePrev()
        {

            ++this.selectionIndex;
            if (this.selectionIndex < this.all.Count && this.selectionIndex >= 0)
            {
                this.Move();
            }
            else
            {
                --this.selectionIndex;
            }
        }

        /// <summary>
        /// Steps toward newer history; at index 0 it stays put and the input is not cleared.
        /// </summary>
        public void MoveNext()
        {

            --this.selectionIndex;
            if (this.selectionIndex < this.all.Count && this.selectionIndex >= 0)
            {
                this.Move();
            }
            else
            {
                ++this.selectionIndex;
            }
        }

        private void Move()
        {

            // Maps selectionIndex to history from the end: 0 gives the newest entry.
            var line = this.all[this.all.Count - 1 - this.selectionIndex];
            this.SetInputText(line);
        }

        public void SetInputText(string text)
        {

            // lockEvents stops AddLineCmd from treating this programmatic text change as a
            // submitted command.
            this.lockEvents = true;
            this.commandLine.SetText(text);
            this.Focus();
            this.lockEvents = false;
        }

        public void ShowConsole()
        {

            this.container.Show();
            this.Clear();
            this.Focus();

            var updated = false;
            // Messages buffered while hidden are read back from the stack oldest first, so they
            // are added in arrival order.
            var lines = this.messageStack.ToArray();
            this.messageStack.Clear();
            // Lines are added with the queue update deferred, and the view is updated once after
            // the loop.
            for (var i = lines.Length - 1; i >= 0; --i)
            {
                updated = true;
                var line = lines[i];
                this.AddLine(line, false, false);
            }
            if (updated == true)
            {
                this.commandQueue.UpdateQueue();
                this.UpdateQueue();
            }

            WindowSystem.AddToHistory(this.GetWindow(), WindowObjectState.Shown, true);
        }

        public void HideConsole()
        {

            this.container.Hide();
            WindowSystem.RemoveFromHistory(this.GetWindow());
        }

        public void MoveCaretTo(int position)
        {
            this.commandLine.SetCaretPosition(position);
        }

        public void MoveCaretToEnd()
        {

            this.commandLine.MoveCaretToEnd(false);
        }

        public void Focus()
        {

            this.commandLine.SetFocus();
        }

        public void Clear()
        {

            this.commandLine.SetText(string.Empty);
            // Also ends history browsing, so the next MovePrev starts again from the newest entry.
            this.selectionIndex = -1;
        }

        public void ClearQueue()
        {

            this.queue.Clear();
            this.UpdateQueue();
        }

        public void ReplaceLastLine(string text)
        {

            // The queue must not be empty here; RemoveAt(-1) throws.
            this.queue.RemoveAt(this.queue.Count - 1);
            this.queue.Add(text);
            this.UpdateQueue();
        }

        public void AddLine(string text, params object[] pars)
        {

            const bool reuseable = false;
            // Formats the text with the arguments, and always adds it as a non-reusable output
            // line.
            this.AddLine(string.Format(text, pars), reuseable);
        }

        private string CreateLine(string text)
        {

            return string.Format("<color=#fff>{0}</color>", text);
        }

        public void AddLine(string text, bool reuseable = false, bool updateQueue = true)
        {

            // Reusable lines, meaning commands, go into history raw and are shown raw. All other
            // lines are wrapped by lineFactory.
            if (reuseable == false)
            {
                text = this.lineFactory(text);
            }
            if (reuseable == true)
            {
                this.all.Add(text);
            }

            // A buffered line skips the queue and the timed removal; ShowConsole adds it later.
            if (this.updateOnShown == true && this.container.IsVisible() == false)
            {
                this.messageStack.Push(text);
                return;
            }

            this.queue.Add(text);
            this.commandQueue.Add(updateQueue);
            if (updateQueue == true)
            {
                this.UpdateQueue();
            }
            // Each timed removal takes whichever line is oldest when the delay ends, not
            // necessarily this line.
            if (this.clearTime > 0f)
            {
                this.StartCoroutine(this.RemoveFirst());
            }
        }

        public void AddLineCmd(string text)
        {

            // Ignores programmatic text changes, empty input, and a second command in the same
            // frame. If onCommandCheck rejects the text, it stays in the input.
            if (this.lockEvents == true) return;
            if (string.IsNullOrEmpty(text)) return;

            if (this.lastFrame == global::UnityEngine.Time.frameCount) 
            {
                return;
            }

            this.Focus();

            if (this.onCommandCheck(text) == false) return;

            this.Clear();
            this.Focus();

            this.AddLine(text, true);
            this.onCommand(text);

            this.lastFrame = global::UnityEngine.Time.frameCount;
        }

        private IEnumerator RemoveFirst()
        {

            // clearTime is checked again, because it may have changed since this removal was
            // scheduled.
            if (this.clearTime <= 0f) yield break;
            
            yield return new WaitForSeconds(this.clearTime);

            if (this.queue.Count > 0)
            {
                this.queue.RemoveAt(0);
                this.UpdateQueue();
            }

        }
        
        public void UpdateQueue()
        {

            this.commandQueue.UpdateQueue();
        }

        public void Register(Action<string> onCommand, Func<string, bool> onCommandCheck)
        {

            this.onCommand = onCommand;
            this.onCommandCheck = onCommandCheck;
        }

    }

}
