#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using XEL.Graphics;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.GUI;
using Yargis.GUI.Screens;

#endregion

namespace Yargis.Components
{
    [EditorForceUpdate]
    /// <summary>
    /// A component that renders an owning Entity's HUD.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics,
        FriendlyName = "HUD", Description = "Renders the heads-up-display for an object.")]
    public class HUDComponent : EntityComponent, ICopyable<IEntityComponent>, IDrawableEntityComponent, IGUICreateable
    {
        #region Vars

        protected ComponentReferencer<WorldComponent> World;

        [IgnoreDataMember]
        private ManualUpdatePanel mHUD;
        private readonly object mHUDLock = new object();
        private List<Func<bool>> mUpdateCallbacks;

        private bool mHUDGenerated;
        private const float minHUDWidth = 112f;
        private static readonly IColor mBackColor1 = (Color.DarkGray * 0.75f).ToRGB().Lighten(-0.25f);
        private int mBarStart, mTextStart, mTitleStart;
        private ControlSelector mHUDSel;
        private string mHUDSelString;

        // Settable by entity
        private bool mShowHPBar,
                     mShowTeam,
                     mShowBoostAvailable,
                     mShowSlotsBoxes,
                     mShowInHUDBubble,
                     mVisible;
        private string mHUDTitle;

        private float mAlpha;
        private RenderSettings mSettingsCustom;
        #endregion

        #region Hardwired Vars

        [IgnoreDataMember]
        protected ComponentReferencer<HPComponent> HPComp = new ComponentReferencer<HPComponent>(CompNames.HP);

        [IgnoreDataMember]
        protected ComponentReferencer<CurrentMaxComponent> PowerComp = new ComponentReferencer<CurrentMaxComponent>(CompNames.POWER);

        [IgnoreDataMember]
        protected ComponentReferencer<Booster> BoostComp = new ComponentReferencer<Booster>(CompNames.BOOSTER);

        [IgnoreDataMember]
        protected ComponentReferencer<SlotManager> SlotComp = new ComponentReferencer<SlotManager>(CompNames.SLOT_MANAGER);

        [IgnoreDataMember]
        protected ComponentReferencer<SphereCollisionComponent> SphereComp = new ComponentReferencer<SphereCollisionComponent>(CompNames.SPHERE);

        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public HUDComponent()
            : base(CompNames.HUD)
        {
            ShowHPBar = false;
            ShowBoostAvailable = false;
            ShowSlotsBoxes = false;
            ShowInHUDBubble = false;
            ShowTeam = false;
            HUDTitle = string.Empty;
            Visible = true;

            Adjust = Info3D.Zero;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The instance to copy</param>
        public HUDComponent(HUDComponent toCopy)
            : base(toCopy)
        {
            ShowHPBar = toCopy.ShowHPBar;
            ShowBoostAvailable = toCopy.ShowBoostAvailable;
            ShowSlotsBoxes = toCopy.ShowSlotsBoxes;
            ShowInHUDBubble = toCopy.ShowInHUDBubble;
            ShowTeam = toCopy.ShowTeam;
            HUDTitle = toCopy.HUDTitle;
            Visible = toCopy.Visible;

            Adjust = toCopy.Adjust;
        }
        #endregion

        #region Properties

        private string GetHUDID()
        {
            if (Owner != null)
            {
                return "HUD" + Owner.ID.ToString("N");
            }
            else
            {
                return "HUD" + Guid.NewGuid().ToString("N");
            }
        }

        #region Settable by entity

        [DefaultValue(false)]
        [Category("Graphics")]
        [Description("Show objects health in the HUD.")]
        public bool ShowHPBar
        {
            get { return mShowHPBar; }
            set { mShowHPBar = value; }
        }

        [DefaultValue(false)]
        [Category("Graphics")]
        [Description("Show objects team in the HUD.")]
        public bool ShowTeam
        {
            get { return mShowTeam; }
            set { mShowTeam = value; }
        }

        protected bool IsShowingTeam
        {
            get { return ShowTeam && !Global.Session.Level.SinglePlayer; }
        }

        [DefaultValue(false)]
        [Category("Graphics")]
        [Description("Show objects booster availability in the HUD.")]
        public bool ShowBoostAvailable
        {
            get { return mShowBoostAvailable; }
            set { mShowBoostAvailable = value; }
        }

        [DefaultValue(false)]
        [Category("Graphics")]
        [Description("If the object has slots, show them in the HUD.")]
        public bool ShowSlotsBoxes
        {
            get { return mShowSlotsBoxes; }
            set { mShowSlotsBoxes = value; }
        }

        [DefaultValue(false)]
        [Category("Graphics")]
        [Description("If an item in a slot is shown in a bubble on the HUD.")]
        public bool ShowInHUDBubble
        {
            get { return mShowInHUDBubble; }
            set { mShowInHUDBubble = value; }
        }

        [Category("Graphics")]
        [EditorMultiLineString]
        [Description("If set, the title to show below the entity.")]
        public string HUDTitle
        {
            get { return mHUDTitle; }
            set { mHUDTitle = value; }
        }
        #endregion

        #endregion

        #region Methods

        public void CreateGUI()
        {
            GenerateHUD();
        }

        #region Generation methods
        public void GenerateHUD()
        {
            lock (mHUDLock)
            {
                if (!Global.Settings.CombatHUD) { return; }

                if (!Enabled || !Visible || !World.HasValue ||
                    Global.Session == null || Owner == null) { return; }

                if (!Global.Session.Objects.Contains(Owner)) { return; }

                if (Global.Game.GUI.Screen == null || !Global.Game.GUI.Screen.Style.GetAs<bool>("Game")) { return; }

                Control con = Global.Game.GUI.Screen;
                ManualUpdatePanel newHUD = GetInternalHUD();

                SphereCollisionComponent scc = Owner.GetComp<SphereCollisionComponent>();

                float hudPeekRadius = 200f;
                if (scc != null) { hudPeekRadius = scc.Radius; }

                World.Value.World.Adjust(Adjust);

                if (GetHUDID() == null || newHUD == null) // Create HUD first time
                {
                    mUpdateCallbacks = new List<Func<bool>>();

                    newHUD = new ManualUpdatePanel();
                    newHUD.Name = GetHUDID();
                    newHUD.LayoutMode = LayoutMode.Custom;

                    mHUD = newHUD;
                    newHUD.Style.Height = GenerateHUDInternals();
                    newHUD.Style.Overflow = new Pair<OverflowMode>(OverflowMode.Hidden);
                    // Update event moves the HUD as the object moves
                    newHUD.Events.OnUpdate += delegate(Control a)
                    {
                        if (Global.Session.Paused) { return; }
                        else if (!Global.Camera.Frustum.Intersects(new BoundingSphere(World.Value.World.Adjust(Adjust).Location,
                                                                    (float)a.Style.Width)) ||
                                 (Global.Game.DebugFlags[DebugFlag.FirstPersonMode] &&
                                  Global.ActivePlayer != null &&
                                  Global.ActivePlayer.CurrentShipInSession == Owner))
                        {
                            if (a.Visible) { a.Visible = false; }
                            return;
                        }
                        else if (!a.Visible) { a.Visible = true; }

                        UpdateHUDPosition(a);
                    };
                    newHUD.Style.Set("Graphics", true);
                    newHUD.AcceptsInput = false;
                    foreach (Control c in newHUD.GetAllControls())
                    {
                        c.Style.Set("Graphics", true);
                        c.AcceptsInput = false;
                    }

                    con.Add(newHUD);

                    // DAMN YOU HANGARSCREEN!!!
                    con.Children.Remove(newHUD);
                    con.Children.Insert(0, newHUD);
                }

                newHUD.Style.Width = mBarStart + 16;
                if (ShowHPBar || ShowBoostAvailable)
                {
                    newHUD.Style.Width += hudPeekRadius;
                }
                if (ShowSlotsBoxes)
                {
                    newHUD.Style.Width = Math.Max((float)newHUD.Style.Width, minHUDWidth);
                }

                newHUD.Visible = Visible;

                // Generate HUD is fresh
                mHUDGenerated = true;
                UpdateHUDPosition(newHUD);
            }
        }

        private float GenerateHUDInternals()
        {
            float yTot = 0;
            mTextStart = 11;
            mTitleStart = 0;

            if (IsShowingTeam && !Global.Settings.UIAndroid)
            {
                Control label = GenerateTeamLabel();
                mHUD.Add(label);
                yTot += label.Style.Height;

                mTitleStart = 20 + mTextStart;
            }
            
            if (!string.IsNullOrWhiteSpace(GetTitleText()))
            {
                Control title = GenerateTitleLabel();

                if (yTot == 0)
                {
                    title.Style.Y = yTot - 1;
                    yTot += title.Style.Height;
                }
                else { title.Style.Y = -1; }

                mHUD.Add(title);
            }

            mBarStart = mTextStart;
            yTot++;

            if (ShowHPBar)
            {
                Control bar = GenerateHPBar();
                bar.Style.Y = yTot;
                yTot += bar.Style.Height;

                mHUD.Add(bar);
            }
            if (ShowHPBar && Owner.NetLocation == NetLocation.Local && Owner.HasOwner &&
                Owner.Owner.PlayerType == PlayerType.Human && !Global.Settings.UIAndroid)
            {
                Control bar = GeneratePowerBar();
                bar.Style.Y = yTot;
                yTot += bar.Style.Height;

                mHUD.Add(bar);
            }
            if (ShowBoostAvailable || ShowHPBar)
            {
                if (Owner.NetLocation == NetLocation.Local && Owner.HasOwner &&
                    Owner.Owner.PlayerType == PlayerType.Human && !Global.Settings.UIAndroid)
                {
                    Control bar = GenerateBoostBar();
                    float barOffsetY = bar.Style.Y;
                    bar.Style.Y += yTot;
                    yTot += bar.Style.Height + barOffsetY;

                    mHUD.Add(bar);
                }
            }

            yTot++;

            if (ShowSlotsBoxes)
            {
                List<Canvas> boxes = GenerateSlotBoxContainers();

                for (int i = 0; i < boxes.Count; i++)
                {
                    boxes[i].Style.Y = yTot;
                    mHUD.Add(boxes[i]);
                }
                if (boxes.Count > 0)
                {
                    yTot += boxes[0].Style.Height;
                }
            }

            return yTot;
        }

        public void Draw() { }

        public void Draw(Info3D w, Matrix v, Matrix p) { }

        public override void Update()
        {
            if (Global.NoGraphics) { return; }

            base.Update();

            lock (mHUDLock)
            {
                if (Owner.status != EntityStatus.alive || Global.Game.DebugFlags[DebugFlag.NoHUD])
                {
                    if (mHUDGenerated) { DestroyUI(); }
                }
                else if (mHUD == null || mHUD.Parent == null || !mHUD.Parent.Children.Contains(mHUD))
                {
                    GenerateHUD();
                }
                else if (!mHUD.NeedsUpdate)
                {
                    Global.Game.Deferrer.Defer(UpdateSelf);
                }
            }
        }

        private List<Canvas> GenerateSlotBoxContainers()
        {
            SlotManager sm = Owner.GetComp<SlotManager>();
            List<Canvas> boxes = new List<Canvas>();

            if (sm != null)
            {
                for (int i = 0; i < sm.Action.Count; i++)
                {
                    float x = i * 28;
                    // Draw equipped items

                    Canvas block = new Canvas();
                    block.LayoutMode = LayoutMode.Custom;
                    block.Name = "ACTION" + i + "BOX";

                    Style s1 = new Style();
                    s1.Size = new Scalar2(26, 26);
                    s1.Location = new Scalar2(x, 0);
                    s1.Border = new Border(1, TeamColorHelp.GetFriendlyColor(Owner.Team).Lighten(-0.625f));
                    s1.BackColor = Color.Black.ToRGB().Lerp(Color.Transparent.ToRGB(), 0.5f);
                    block.Style = s1;

                    boxes.Add(block);
                }

                for (int i = 0; i < sm.Action.Count; i++)
                {
                    Slot slot = sm.Action[i];
                    Canvas box = boxes[i];
                    Guid drawnLinkID = slot.LinkID;

                    Func<bool> slotChanged = () => drawnLinkID != slot.LinkID ||
                                            box.Style.GetAs<long>("Team") != Owner.Team;

                    box.DrawAction += delegate(Matrix V, Matrix P, Matrix W)
                    {
                        if (slot != null)
                        {
                            if (slot.IsFilled)
                            {
                                Hangar.DrawObjectAction(slot.Link).Invoke(V, P, W);
                            }

                            drawnLinkID = slot.LinkID;

                            UpdateSlotBoxes(box, slot, boxes);
                        }
                    };

                    box.Events.OnUpdate += a =>
                    {
                        box.NeedRePaint = drawnLinkID != slot.LinkID;
                        bool isEmpty = slot.LinkID == Guid.Empty;
                        float valueScale = isEmpty ? 0.9f : 1f, // Value
                              alphaScale = isEmpty ? 0.33f : 1f; // Alpha

                        box.Style.Border = new Border(1, (TeamColorHelp.GetFriendlyColor(Owner.Team).Lighten(-0.625f).ToXNA() * valueScale).ToRGB());
                        box.Style.BackColor = (Color.Black.ToRGB().Lerp(Color.Transparent.ToRGB(), 0.5f).ToXNA() * alphaScale).ToRGB();

                        box.Style.Set("Team", Owner.Team);

                        UpdateSlotBoxes(box, slot, boxes);

                        if ((int)(box.Style.X + box.Style.Width) > (int)box.Parent.Style.Width)
                        {
                            box.Parent.Style.Width = box.Style.X + box.Style.Width;
                        }
                    };
                    mUpdateCallbacks.Add(slotChanged);

                    box.ViewLayer.Camera.Position *= 16f;
                }
            }

            return boxes;
        }

        private string GetTitleText()
        {
            string text = HUDTitle;
            if (Owner.Owner != null && Owner.Owner.CurrentShipInSession == Owner &&
                Global.Session.Level != null && !Global.Session.Level.SinglePlayer)
            {
                text = text + "\n" + Owner.Owner.Name;
            }

            return text.Trim();
        }

        private Control GenerateTitleLabel()
        {
            Label title = new Label();
            title.Name = "Title";
            title.LayoutMode = LayoutMode.Custom;

            title.Style.X = mTitleStart;
            title.Style.Size = new Scalar2(0, 18);
            title.Style.OverflowX = OverflowMode.Hidden;
            title.Events.OnUpdate += a =>
            {
                string text = GetTitleText();
                Vector2 size = title.CascadedStyle.Text.SFont.MeasureString(text);
                if (size != title.Style.Size.ToVector2()) { title.Style.Size = new Scalar2(size.X, size.Y); }
                if (size.X + mTitleStart > title.Parent.Style.Width) { title.Parent.Style.Width = size.X + mTitleStart; }
                if (size.Y + title.Style.Y > title.Parent.Style.Height)
                {
                    title.Parent.Style.Height = size.Y + title.Style.Y;
                }

                if (title.Text != text) { title.Text = text; }

                if (title.Style.GetAs<long>("Team") != Owner.Team)
                {
                    if (IsShowingTeam)
                    {
                        title.Style.TextColor = TeamColorHelp.ColorForTeam(Owner.Team).ToRGB();
                    }

                    title.Style.Set("Team", Owner.Team);
                }
            };

            Func<bool> titleChanged = () =>
                {
                    string t = GetTitleText();
                    Vector2 size = title.CascadedStyle.Text.SFont.MeasureString(t);
                    bool needsUpdate =
                        (size != title.Style.Size.ToVector2() || title.Text != t ||
                         title.Style.GetAs<long>("Team") != Owner.Team);
                    return needsUpdate;
                };
            mUpdateCallbacks.Add(titleChanged);

            return title;
        }

        private Control GenerateTeamLabel()
        {
            Label team = new Label();
            team.Name = "Team";
            team.Text = Owner.Team.ToString();
            team.LayoutMode = LayoutMode.Custom;
            team.Style.Width = 18;
            team.Style.X = mTextStart;
            for (long x = Owner.Team; x > 9; x /= 10)
            {
                team.Style.Width += 8;
                team.Style.X -= 8;
            }
            team.Style.Height = 18;
            team.Style.TextColor = HSL.White;
            team.Style.TextShadowColor = HSL.Black;
            team.Style.TextAlign = HorizontalAlign.Left;
            team.Style.TextAlignVert = VerticalAlign.Top;
            team.Style.FontSize = 14;
            team.Style.BackColor = TeamColorHelp.ColorForTeam(Owner.Team).ToRGB();
            team.Style.Border = new Border(1, HSL.White);

            team.Events.OnUpdate += a =>
            {
                team.Text = Owner.Team.ToString();

                team.Style.BackColor = TeamColorHelp.ColorForTeam(Owner.Team).ToRGB();
                if (Global.Settings.CombatFriendlyIndicator)
                {
                    team.Style.Border = new Border(2, TeamColorHelp.GetFriendlyColor(Owner.Team));
                }

                team.Style.Width = 18;
                team.Style.X = mTextStart;
                for (long x = Owner.Team; x > 9; x /= 10)
                {
                    team.Style.Width += 8;
                    team.Style.X -= 8;
                }
            };
            mUpdateCallbacks.Add(() => team.Text != Owner.Team.ToString());

            return team;
        }

        private Control GenerateHPBar()
        {
            ProgressBarX healthBar = new ProgressBarX();
            healthBar.Name = "HealthBar";
            healthBar.LayoutMode = LayoutMode.Custom;
            healthBar.Style.X = mBarStart;
            healthBar.Style.Size = new Scalar2(0, 4);
            healthBar.Style.BackGradient = new GradientStyle(new Gradient(mBackColor1, -0.14f), 90, GradientType.Linear);
            healthBar.Style.ForeGradient = new GradientStyle(new Gradient(Color.Red.ToRGB(), 0.3f), 90, GradientType.Linear);
            healthBar.Style.NumMin = 0;
            healthBar.Style.NumMax = 1;
            if (HPComp.HasValue) { healthBar.Style.NumValue = HPComp.Value.Percent; }

            healthBar.Events.OnUpdate += delegate(Control a)
            {
                if (HPComp.HasValue)
                {
                    HPComponent hp = HPComp.Value;
                    if (hp != null)
                    {
                        if (!a.Visible) { a.Visible = true; }
                        if (a.Style.Width != (a.Parent.Style.Width - mBarStart) / 1.5f)
                        {
                            a.Style.Width = (a.Parent.Style.Width - mBarStart) / 1.5f;
                        }
                        if (a.Style.NumValue != hp.Percent) { a.Style.NumValue = hp.Percent; }
                    }
                    else if (a.Visible) { a.Visible = false; }
                }
            };

            mUpdateCallbacks.Add(() => updateProgressBar(healthBar, HPComp));

            return healthBar;
        }

        private Control GeneratePowerBar()
        {
            ProgressBarX powerBar = new ProgressBarX();
            powerBar.Name = "PowerBar";
            powerBar.LayoutMode = LayoutMode.Custom;
            powerBar.Style.X = mBarStart;
            powerBar.Style.Size = new Scalar2(0, 4);
            powerBar.Style.BackGradient = new GradientStyle(new Gradient(mBackColor1, -0.14f), 90, GradientType.Linear);
            powerBar.Style.ForeGradient = new GradientStyle(new Gradient(new Color(10, 80, 240).ToRGB(), 0.3f), 90, GradientType.Linear);
            powerBar.Style.NumMin = 0;
            powerBar.Style.NumMax = 1;
            if (PowerComp.HasValue) { powerBar.Style.NumValue = PowerComp.Value.Percent; }

            powerBar.Events.OnUpdate += delegate(Control a)
            {
                if (PowerComp.HasValue)
                {
                    CurrentMaxComponent power = PowerComp.Value;
                    if (power != null)
                    {
                        if (!a.Visible) { a.Visible = true; }
                        if (a.Style.Width != (a.Parent.Style.Width - mBarStart) / 1.5f)
                        {
                            a.Style.Width = (a.Parent.Style.Width - mBarStart) / 1.5f;
                        }
                        if (a.Style.NumValue != power.Percent)
                        {
                            a.Style.NumValue = power.Percent;
                        }
                    }
                    else if (a.Visible) { a.Visible = false; }
                }
            };

            mUpdateCallbacks.Add(() => updateProgressBar(powerBar, PowerComp));

            return powerBar;
        }

        private Control GenerateBoostBar()
        {
            Control boostBar = new Control();
            boostBar.Name = "BoostBar";
            boostBar.LayoutMode = LayoutMode.Custom;
            boostBar.Style.X = mBarStart;
            boostBar.Style.Y = 1;
            boostBar.Style.Size = new Scalar2(0, 3);
            boostBar.Style.ForeColor = Color.Gold.ToRGB();
            boostBar.Style.BackColor = new RGB(0.27f, 0.27f, 0.27f);
            boostBar.Style.NumMin = 0;

            if (BoostComp.HasValue)
            {
                boostBar.Style.NumMax = 1;
                boostBar.Style.NumValue = BoostComp.Value.CurrentPower;
            }

            boostBar.Events.OnUpdate += a =>
                {
                    if (BoostComp.HasValue)
                    {
                        if (!a.Visible) { a.Visible = true; }
                        if (boostBar.Style.Width != (boostBar.Parent.Style.Width - mBarStart) / 3)
                        {
                            boostBar.Style.Width = (boostBar.Parent.Style.Width - mBarStart) / 3;
                            boostBar.Style.X = mBarStart + (boostBar.Parent.Style.Width - mBarStart) / 3 -
                                               (boostBar.Parent.Style.Width - mBarStart) / 6;
                        }

                        float numVal = BoostComp.Value.Percent;
                        if (boostBar.Style.NumValue != numVal)
                        {
                            boostBar.Style.NumValue = numVal;

                            float opacity = BoostComp.Value.CurrentPower / BoostComp.Value.MaxPower;
                            Color clr = Color.Gold * opacity;
                            boostBar.Style.ForeColor = clr.ToRGB();
                        }
                    }
                    else if (boostBar.Visible)
                    {
                        boostBar.Visible = false;
                    }
                };

            mUpdateCallbacks.Add(delegate
                {
                    if (BoostComp.HasValue)
                    {
                        if (!boostBar.Visible)
                        {
                            return true;
                        }
                        if (boostBar.Style.Width != (boostBar.Parent.Style.Width - mBarStart) / 3)
                        {
                            return true;
                        }
                        if (boostBar.Style.NumValue != BoostComp.Value.Percent)
                        {
                            return true;
                        }
                    }
                    else if (boostBar.Visible)
                    {
                        return true;
                    }

                    return false;
                });

            return boostBar;
        }
        #endregion

        public void DestroyUI()
        {
            lock (mHUDLock)
            {
                GetInternalHUD();
                if (mHUD != null)
                {
                    mHUD.Destroy();
                    mHUD = null;
                }

                mHUDGenerated = false;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            DestroyUI();
        }

        /// <summary>
        /// Copies the current instance.        
        /// </summary>
        /// <returns>An object that is a copy of this instance.</returns>
        public override IEntityComponent Copy()
        {
            return new HUDComponent(this);
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
            HPComp = new ComponentReferencer<HPComponent>(CompNames.HP, Owner);
            PowerComp = new ComponentReferencer<CurrentMaxComponent>(CompNames.POWER, Owner);
            BoostComp = new ComponentReferencer<Booster>(CompNames.BOOSTER, Owner);
            SlotComp = new ComponentReferencer<SlotManager>(CompNames.SLOT_MANAGER, Owner);
            SphereComp = new ComponentReferencer<SphereCollisionComponent>(CompNames.SPHERE, Owner);
            DestroyUI();
        }
        #endregion

        #region IDrawableEntityComponent Members

        /// <summary>
        /// If the component is visible.
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get { return mVisible; }
            set { mVisible = value; }
        }

        /// <summary>
        /// When true, this component will not be drawn by the Entity.
        /// It can still be drawn by other components.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [ReadOnly(true)]
        public bool DrawAsPart
        {
            get { return false; }
            set { }
        }

        public Info3D Adjust { get; set; }

        /// <summary>
        /// Opacity to draw the model's parts, from 0 to 1.0f
        /// </summary>
        [DefaultValue(1f)]
        [Browsable(false)]
        [IgnoreDataMember]
        public float Alpha
        {
            get { return mAlpha; }
            set { mAlpha = value; }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        /// <summary>
        /// Additional custom rendering settings to apply to
        /// each instance of this model.
        /// </summary>
        public RenderSettings SettingsCustom
        {
            get { return mSettingsCustom; }
            set { mSettingsCustom = value; }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public RenderSettings SettingsforType
        {
            get
            {
                return new RenderSettings();
            }
        }

        /// <summary>
        /// The settings for drawing a collection of this component.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public RenderSettings Settings
        {
            get
            {
                return new RenderSettings();
            }
        }

        #endregion

        private ManualUpdatePanel GetInternalHUD()
        {
            lock (mHUDLock)
            {
                if (GetHUDID() == null) { return null; }
                if (Global.Game.GUI == null || Global.Game.GUI.Screen == null) { return null;}
                else
                {
                    if (mHUDSel == null || mHUDSelString != GetHUDID())
                    {
                        mHUDSel = ControlSelector.Parse("HUD[Name=" + GetHUDID() + "]");
                        mHUDSelString = GetHUDID();
                    }

                    mHUD = mHUDSel.Get(Global.Game.GUI.Screen) as ManualUpdatePanel;
                    return mHUD;
                }
            }
        }

        /// <summary>
        /// Force updates the GUI HUD display all at once.
        /// </summary>
        private void UpdateSelf()
        {
            lock (mHUDLock)
            {
                if (mHUD != null && mHUD.Parent != null && Global.GUI.Screen != null)
                {
                    for (int i = 0; i < mUpdateCallbacks.Count; i++)
                    {
                        if (mUpdateCallbacks[i]())
                        {
                            mHUD.NeedsUpdate = true;
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Updates the parent HUD's overall screen position, making sure it doesn't
        /// get clicked out of being attached to the center of the object.
        /// </summary>
        private void UpdateHUDPosition(Control control)
        {
            Vector2[] corners =
                Draw3D.ObjectLocationOnScreen(Global.Game.GraphicsDevice.Viewport, Global.Camera,
                                              World.Value.World.Adjust(Adjust).Location, control.Style.Width);
            float x = corners[1].X - control.Style.Width / 4;
            float y = corners[2].Y;

            if (control.Style.X != x - 16) { control.Style.X = x - 16; }

            if (control.Style.Y != y) { control.Style.Y = y; }
            control.FlagStylesOnAllBelow();
        }

        #region UI Update Code

        private bool updateProgressBar<T>(ProgressBarX bar, ComponentReferencer<T> component) where T : CurrentMaxComponent
        {
            if (component.HasValue)
            {
                CurrentMaxComponent val = component.Value;
                if (val != null)
                {
                    if (!bar.Visible) { return true; }
                    if (bar.Style.Width != (bar.Parent.Style.Width - mBarStart) / 1.5f) { return true; }
                    if (bar.Style.NumValue != val.Percent) { return true; }
                }
                else if (bar.Visible) { return true; }
            }

            return false;
        }

        private void UpdateSlotBoxes(Canvas box, Slot slot, List<Canvas> boxes)
        {
            bool empty = slot.LinkID == Guid.Empty;
            bool small = box.Style.Width == 13f;
            if (empty && !small)
            {
                box.Style.Width = 13f;
                box.Style.Height = 13f;
                box.Style.Y += 6f;
            }
            else if (!empty && small)
            {
                box.Style.Width = 26f;
                box.Style.Height = 26f;
                box.Style.Y -= 6f;
            }

            if (empty != small)
            {
                box.NeedRePaint = true;

                float spos = 0;
                for (int i = 0; i < boxes.Count; i++)
                {
                    boxes[i].Style.X = spos;
                    spos += boxes[i].Style.Width;
                    spos += 2;
                }

                spos = minHUDWidth - spos;
                spos /= 4;
                for (int i = 0; i < boxes.Count; i++)
                {
                    boxes[i].Style.X += spos;
                }
            }
        }
        #endregion
    }
}
