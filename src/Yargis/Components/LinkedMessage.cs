/*
 * Shows one dialog message that can be chained to others through Next and Previous referencers.
 * ShowMessage opens a LinkedTextWindow. If a linked window is already on screen, the message
 * instead appends itself to the end of that window's chain and remembers which message it was
 * attached after. While the window is up, its update handler adds up elapsed time and moves to the
 * next message once TimeUntilNextMessage is reached. WasShowing marks the span between ShowMessage
 * and CloseMessage, so CreateGUI can rebuild a lost window without restarting the timer or audio.
 * Pausing, audio and referencer owners are tied to this show and close cycle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using XEL;
using Yargis.GUI;
using XEL.GUI;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Linked Message",
        Description = "A dialog message that can be linked to other messages.")]
    public class LinkedMessage : EntityComponent, IGUICreateable
    {
        /// <summary>
        /// True from ShowMessage until CloseMessage. Elapsed time and audio restart only when it is
        /// false.
        /// </summary>
        private bool WasShowing;
        /// <summary>
        /// The message whose NextMessage QueueLinkedText pointed at this one. It is non-null only
        /// while this message is queued, and ShowMessage clears that link when this message is
        /// shown.
        /// </summary>
        private LinkedMessage HidAfter;

        private string _Message;
        private string _MessageCaption;
        private LinkedTextWindow _OurWindow;
        private ComponentReferencer<IDrawableEntityComponent> _Graphics;
        private string _Caption;
        private ComponentReferencer<OggAudioComponent> _Audio;
        private ComponentReferencer<LinkedMessage> _NextMessage;
        private ComponentReferencer<LinkedMessage> _PreviousMessage;
        private TimeSpan? _TimeUntilNextMessage;
        private TimeSpan _DisplayElapsedTime;
        private bool _ShowWindowFrame;
        private string _WindowTitle;
        private bool _PauseGame;

        public LinkedMessage()
            : base("LinkedMessage")
        {
            this.DisplayElapsedTime = TimeSpan.Zero;
            // By default the next message appears after 60 seconds on screen.
            this.TimeUntilNextMessage = TimeSpan.FromSeconds(60);
            Message = string.Empty;
            MessageCaption = string.Empty;

            Caption = string.Empty;
            Graphics = null;
            Audio = null;
            NextMessage = null;
            PreviousMessage = null;

            ShowWindowFrame = false;
            WindowTitle = string.Empty;
            PauseGame = false;

            this.WasShowing = false;
            this.HidAfter = null;
        }

        public LinkedMessage(LinkedMessage toCopy)
            : base(toCopy)
        {
            this.DisplayElapsedTime = toCopy.DisplayElapsedTime;
            this.TimeUntilNextMessage = toCopy.TimeUntilNextMessage;
            Message = toCopy.Message;
            MessageCaption = toCopy.MessageCaption;
            Caption = toCopy.Caption;

            // The copy gets its own referencer instances, so setting the copy's owner in
            // OnOwnerChanged does not rebind the original's referencers.
            if (toCopy.NextMessage != null)
            {
                NextMessage = new ComponentReferencer<LinkedMessage>(toCopy.NextMessage);
            }
            else
            {
                NextMessage = null;
            }

            if (toCopy.PreviousMessage != null)
            {
                PreviousMessage = new ComponentReferencer<LinkedMessage>(toCopy.PreviousMessage);
            }
            else
            {
                PreviousMessage = null;
            }

            if (toCopy.Graphics != null)
            {
                Graphics = new ComponentReferencer<IDrawableEntityComponent>(toCopy.Graphics);
            }
            else
            {
                Graphics = null;
            }

            if (toCopy.Audio != null)
            {
                Audio = new ComponentReferencer<OggAudioComponent>(toCopy.Audio);
            }
            else
            {
                Audio = null;
            }

            ShowWindowFrame = toCopy.ShowWindowFrame;
            WindowTitle = toCopy.WindowTitle;
            PauseGame = toCopy.PauseGame;

            // A copy starts as not showing and not queued, whatever state the source was in.
            this.WasShowing = false;
        }

        /// <summary>
        /// Message text to display.
        /// </summary>
        [Description("Message text to display.")]
        [Category("Message")]
        [EditorMultiLineString]
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        /// <summary>
        /// The caption to show above the message.
        /// </summary>
        [Category("Message")]
        [Description("The caption to show above the message.")]
        public string MessageCaption
        {
            get { return _MessageCaption; }
            set { _MessageCaption = value; }
        }

        protected LinkedTextWindow OurWindow
        {
            get { return _OurWindow; }
            set { _OurWindow = value; }
        }

        /// <summary>
        /// The graphics component to display with the message.
        /// </summary>
        [Category("Media")]
        [Description("The graphics component to display with the message.")]
        public ComponentReferencer<IDrawableEntityComponent> Graphics
        {
            get { return _Graphics; }
            set { _Graphics = value; }
        }

        /// <summary>
        /// The caption to show above the graphics.
        /// </summary>
        [Category("Media")]
        [Description("The caption to show above the graphics.")]
        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        /// <summary>
        /// Name of the Ogg audio component to play.
        /// </summary>
        [Description("Name of the Ogg audio component to play.")]
        [Category("Media")]
        public ComponentReferencer<OggAudioComponent> Audio
        {
            get { return _Audio; }
            set { _Audio = value; }
        }

        /// <summary>
        /// Name of the next message component.
        /// </summary>
        [Description("Name of the next message component.")]
        [Category("Links")]
        public ComponentReferencer<LinkedMessage> NextMessage
        {
            get { return _NextMessage; }
            set { _NextMessage = value; }
        }

        /// <summary>
        /// Name of the previous message component.
        /// </summary>
        [Category("Links")]
        [Description("Name of the previous message component.")]
        public ComponentReferencer<LinkedMessage> PreviousMessage
        {
            get { return _PreviousMessage; }
            set { _PreviousMessage = value; }
        }

        /// <summary>
        /// Specify the time until the next message is automatically displayed 
        /// and old message is closed. Blank to not automatically progress.
        /// </summary>
        [Description("Specify the time until the next message is automatically displayed and old message is closed. Blank to not automatically progress.")]
        [Category("Links")]
        public TimeSpan? TimeUntilNextMessage
        {
            get { return _TimeUntilNextMessage; }
            set { _TimeUntilNextMessage = value; }
        }

        protected TimeSpan DisplayElapsedTime
        {
            get { return _DisplayElapsedTime; }
            set { _DisplayElapsedTime = value; }
        }

        /// <summary>
        /// Whether to show the window frame.
        /// </summary>
        [Description("Whether to show the window frame.")]
        [DefaultValue(false)]
        [Category("Interface")]
        public bool ShowWindowFrame
        {
            get { return _ShowWindowFrame; }
            set { _ShowWindowFrame = value; }
        }

        /// <summary>
        /// If the window frame is shown, this is the window title.
        /// </summary>
        [Category("Interface")]
        [Description("If the window frame is shown, this is the window title.")]
        public string WindowTitle
        {
            get { return _WindowTitle; }
            set { _WindowTitle = value; }
        }

        /// <summary>
        /// Whether to pause the game while this message is shown.
        /// </summary>
        [Description("Whether to pause the game while this message is shown.")]
        [Category("Interface")]
        [DefaultValue(false)]
        public bool PauseGame
        {
            get { return _PauseGame; }
            set { _PauseGame = value; }
        }

        public override IEntityComponent Copy()
        {
            return new LinkedMessage(this);
        }

        protected override void OnOwnerChanged()
        {
            // The referencers resolve names against an owner, so each one is pointed at the new
            // owner whenever the owner changes.
            base.OnOwnerChanged();
            if (NextMessage != null)
            {
                NextMessage.Owner = Owner;
            }

            if (PreviousMessage != null)
            {
                PreviousMessage.Owner = Owner;
            }

            if (Graphics != null)
            {
                Graphics.Owner = Owner;
            }

            if (Audio != null)
            {
                Audio.Owner = Owner;
            }
        }

        /// <summary>
        /// Appends this message to the end of the chain that the on-screen window is showing. First
        /// it walks that chain to its end. Then it checks that linking this message there cannot
        /// loop back into the chain.
        /// </summary>
        protected void QueueLinkedText()
        {
            // Already queued: queuing again would add a second link.
            if (HidAfter != null)
            {
                return;
            }

            LinkedTextWindow linkText = LinkedTextWindow.GetLinkedTextOnScreen();
            LinkedMessage first = linkText.Style.GetAs<LinkedMessage>(
                LinkedTextWindow.STYLE_LINKED_MESSAGE);

            var existing = new HashSet<LinkedMessage>();

            bool queueAtEnd = false;
            // The walk records every message visited. For A→B with B having no next message, it
            // stops with first = B and queueAtEnd true. For A→B→A, it revisits A with queueAtEnd
            // still false, so nothing is queued.
            while (!existing.Contains(first) && !queueAtEnd)
            {
                existing.Add(first);
                if (first.NextMessage != null && first.NextMessage.HasValue)
                {
                    first = first.NextMessage.Value;
                }
                else
                {
                    queueAtEnd = true;
                }
            }

            if (queueAtEnd)
            {
                var recursion = new HashSet<LinkedMessage>();
                LinkedMessage check = this;
                bool canMakeLink = true;
                // Follows this message's own chain. Reaching a message already in the shown chain
                // would close a loop, so the link is refused. For example, if this is C and C→A,
                // linking B→C would give A→B→C→A. A repeat that stays within this message's own
                // chain still allows the link.
                while (check != null)
                {
                    if (recursion.Contains(check))
                    {
                        canMakeLink = true;
                        break;
                    }
                    else if (existing.Contains(check))
                    {
                        canMakeLink = false;
                        break;
                    }
                    else
                    {
                        recursion.Add(check);
                        check = (check.NextMessage != null && check.NextMessage.HasValue)
                            ? check.NextMessage.Value : null;
                    }
                }

                if (canMakeLink)
                {
                    first.NextMessage = new ComponentReferencer<LinkedMessage>(this);
                    // Remembering the end message lets ShowMessage undo this temporary link later.
                    HidAfter = first;
                }
            }
        }

        public void ShowMessage()
        {
            // Only one linked text window is shown at a time; a second request is queued behind
            // the current chain.
            if (LinkedTextWindow.GetLinkedTextOnScreen() != null)
            {
                QueueLinkedText();
                return;
            }

            // Reached after a queued message comes up: the end message's link to this one is
            // removed so it no longer points here.
            if (HidAfter != null)
            {
                HidAfter.NextMessage = null;
                HidAfter = null;
            }

            // A fresh show resets the timer, but a window rebuilt through CreateGUI keeps the time
            // already counted.
            if (!WasShowing)
            {
                DisplayElapsedTime = TimeSpan.Zero;
            }

            // The game is paused before the window opens, and the window's OnDestroy handler
            // unpauses it.
            if (PauseGame)
            {
                Global.Session.Paused = true;
            }
            OurWindow = LinkedTextWindow.CreateLinkedText(this);
            Global.GUI.Screen.Add(OurWindow);
            if (PauseGame)
            {
                OurWindow.Events.OnDestroy += (c) =>
                    {
                        Global.Session.Paused = false;
                    };
            }
            OurWindow.Events.OnUpdate += (control) =>
                {
                    // Time counts while the game is running, or always if this message did the
                    // pausing. A pause caused by anything else freezes the countdown.
                    if (!Global.Session.Paused || this.PauseGame)
                        DisplayElapsedTime += TimeSpan.FromSeconds(Xel.DeltaTime);
                    if (TimeUntilNextMessage.HasValue)
                    {
                        // For example, with the default of 60 seconds, the next message opens on
                        // the first update where the summed DeltaTime reaches 60 seconds. A null
                        // TimeUntilNextMessage never advances.
                        if (DisplayElapsedTime >= TimeUntilNextMessage.Value)
                        {
                            ChangeToNextMessage();
                        }
                    }
                };

            if (!WasShowing)
            {
                this.PlayAudio();
            }

            WasShowing = true;
        }

        #region IGUICreateable Members

        /// <summary>
        /// Rebuilds the window when the message should be showing but its window is gone from the
        /// screen. Because WasShowing is still true, ShowMessage keeps the timer and does not
        /// replay the audio.
        /// </summary>
        public void CreateGUI()
        {
            if (WasShowing)
            {
                if (OurWindow == null || OurWindow.GetFullSelector().Get(Global.GUI.Screen) == null)
                {
                    ShowMessage();
                }
            }
        }

        #endregion

        public void CloseMessage()
        {
            // Cleared first, so the next ShowMessage starts the timer and audio from scratch.
            WasShowing = false;

            if (OurWindow != null)
            {
                OurWindow.Destroy();
                OurWindow = null;
            }

            StopAudio();
        }

        /// <summary>
        /// Closes this message and follows NextMessage links until it finds a message that was
        /// queued (HidAfter set) or reaches the end. It then shows that queued message. If the
        /// links loop, it returns without showing anything.
        /// </summary>
        public void SkipAll()
        {
            this.CloseMessage();

            var testrecurse = new HashSet<LinkedMessage>();

            var next = this;
            while (next.HidAfter == null && next.NextMessage != null && next.NextMessage.HasValue)
            {
                testrecurse.Add(next);
                next = next.NextMessage.Value;

                if (testrecurse.Contains(next))
                {
                    return;
                }
            }

            if (next != null && next.HidAfter != null)
            {
                next.ShowMessage();
            }
        }

        public void ChangeToNextMessage()
        {
            CloseMessage();
            // Closes first, so the current window and audio are gone before the next message runs
            // its own ShowMessage.
            if (NextMessage != null && NextMessage.HasValue)
            {
                NextMessage.Value.ShowMessage();
            }
        }

        public void ChangeToPreviousMessage()
        {
            CloseMessage();
            if (PreviousMessage != null && PreviousMessage.HasValue)
            {
                PreviousMessage.Value.ShowMessage();
            }
        }

        protected void PlayAudio()
        {
            if (Audio != null && Audio.HasValue)
            {
                Audio.Value.Start();
            }
        }

        protected void StopAudio()
        {
            if (Audio != null && Audio.HasValue)
            {
                Audio.Value.Stop();
            }
        }
        
        public override void Destroy()
        {
            // Destroying the component also closes its window, which unpauses the game through
            // OnDestroy if this message paused it.
            base.Destroy();
            CloseMessage();
        }

        /// <summary>
        /// A referencer whose Name equals string.Empty is dropped to null, so the null checks
        /// elsewhere treat it as unset.
        /// </summary>
        public override void OnSerialize()
        {
            base.OnSerialize();

            if (NextMessage != null && NextMessage.Name == string.Empty)
            {
                NextMessage = null;
            }

            if (PreviousMessage != null && PreviousMessage.Name == string.Empty)
            {
                PreviousMessage = null;
            }

            if (Graphics != null && Graphics.Name == string.Empty)
            {
                Graphics = null;
            }

            if (Audio != null && Audio.Name == string.Empty)
            {
                Audio = null;
            }
        }

        public override void OnDeserialize()
        {
            // The same rule is applied after loading, so deserialized data follows it too.
            base.OnDeserialize();

            if (NextMessage != null && NextMessage.Name == string.Empty)
            {
                NextMessage = null;
            }

            if (PreviousMessage != null && PreviousMessage.Name == string.Empty)
            {
                PreviousMessage = null;
            }

            if (Graphics != null && Graphics.Name == string.Empty)
            {
                Graphics = null;
            }

            if (Audio != null && Audio.Name == string.Empty)
            {
                Audio = null;
            }
        }
    }
}
