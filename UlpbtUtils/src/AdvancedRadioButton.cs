/*
 * Provides a CheckBox subclass that acts and looks like a radio button, whose mutual exclusion is
 * set by a group name rather than by sharing a container. When an instance becomes checked,
 * OnCheckedChanged uses the recursive GetAll search to collect every AdvancedRadioButton under
 * either the parent or the whole form, then unchecks each other one with the same GroupName.
 * OnClick stops a click from unchecking a checked button, and OnPaint draws a radio glyph and the
 * text in place of the check box.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace UlpbtUtils
{
    public class AdvancedRadioButton : CheckBox
    {
        public enum Level
        {
            Parent,
            Form
        }

        /// <summary>
        /// Parent searches the parent and every container nested inside it; Form searches the whole
        /// form, so buttons in different panels can still exclude each other.
        /// </summary>
        [DefaultValue(Level.Parent)]
        [Category("AdvancedRadioButton")]
        [Description("Gets or sets the level that specifies which RadioButton controls are affected.")]
        public Level GroupNameLevel { get; set; }

        /// <summary>
        /// Names are compared with string equality, so two buttons whose GroupName is null count as
        /// one group.
        /// </summary>
        [Category("AdvancedRadioButton")]
        [Description("Gets or sets the name that specifies which RadioButton controls are mutually exclusive.")]
        public string GroupName { get; set; }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);

            // Only the transition to checked does any work, so unchecking the other buttons below
            // re-enters this method for each of them without searching again.
            if (Checked)
            {
                dynamic allAdvancedRadioButtons = null;
                switch (GroupNameLevel)
                {
                    case Level.Parent:
                        if (Parent != null)
                        {
                            allAdvancedRadioButtons = GetAll(Parent, typeof(AdvancedRadioButton));
                        }
                        break;
                    case Level.Form:
                        // A control not yet placed on a form has no form, so nothing is unchecked.
                        Form form = FindForm();
                        if (form != null)
                        {
                            allAdvancedRadioButtons = GetAll(FindForm(), typeof(AdvancedRadioButton));
                        }
                        break;
                }

                if ((allAdvancedRadioButtons != null)) { 
                    foreach (Control r in allAdvancedRadioButtons)
                    {
                        // Controls are unchecked through their Checked setter, which raises their
                        // own CheckedChanged events.
                        if (r != this && (r as AdvancedRadioButton).GroupName == GroupName)
                            (r as AdvancedRadioButton).Checked = false;
                    }
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // A click on a checked button is swallowed, so the only way to clear it is for another
            // button in the group to become checked.
            if (!Checked)
                base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            // The parent background is drawn over the base painting, hiding the check box glyph
            // before the radio glyph is drawn.
            CheckBoxRenderer.DrawParentBackground(pevent.Graphics, pevent.ClipRectangle, this);
            System.Windows.Forms.VisualStyles.RadioButtonState state;

            // Disabled takes priority over focused because it is tested last; a focused, disabled,
            // checked button gets CheckedDisabled.
            if (Checked)
            {
                state = System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal;
                if (Focused)
                {
                    state = System.Windows.Forms.VisualStyles.RadioButtonState.CheckedHot;
                }
                if (!Enabled)
                {
                    state = System.Windows.Forms.VisualStyles.RadioButtonState.CheckedDisabled;
                }
            }
            else
            {
                state = System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal;
                if (Focused)
                {
                    state = System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedHot;
                }
                if (!Enabled)
                {
                    state = System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedDisabled;
                }
            }

            var glyphSize = RadioButtonRenderer.GetGlyphSize(pevent.Graphics, state);
            Rectangle clientRectangle = ClientRectangle;
            // The text area starts after the glyph; e.g. a 13-pixel glyph in a 100-pixel control
            // leaves 87 pixels starting at x 13.
            clientRectangle.Width -= glyphSize.Width;
            clientRectangle.Location = new Point(clientRectangle.Left + glyphSize.Width, clientRectangle.Top);

            // The glyph is centred vertically in the control and always drawn at x 0.
            RadioButtonRenderer.DrawRadioButton(pevent.Graphics, new Point(0, clientRectangle.Height / 2 - glyphSize.Height / 2), clientRectangle, Text, Font, Focused, state);
        }

        /// <summary>
        /// Recurses depth-first through every nested container and keeps only controls whose
        /// runtime type is exactly the given type, so subclasses of AdvancedRadioButton are not
        /// matched.
        /// </summary>
        private IEnumerable<Control> GetAll(Control control, Type type)
        {
            var controls = control.Controls.Cast<Control>();
            return controls.SelectMany(ctrl => GetAll(ctrl, type))
                .Concat(controls)
                .Where(c => c.GetType() == type);
        }
    }
}
