/*
 * Defines the alignment bit values and the list of animatable properties, each with a readable
 * label, plus two extension methods. GetDescription turns any enum value into its Description text
 * through reflection, falling back to the member name; PropertyAnimationConfiguration uses it to
 * build its display label. ToOBSKey translates a VirtualKeyCode into an OBS_KEY_ name string
 * through one large switch, logs a warning for any code it does not cover, and returns an empty
 * string in that case. Neither method keeps state, so both can be called from anywhere in any
 * order.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace LORDELIN.Shared
{
    /// <summary>
    /// Alignment packs position into bits: bit 0 is left, bit 1 is right, bit 2 is top, bit 3 is
    /// bottom, and no bit set on an axis means centred on that axis. Corners are the OR of one
    /// horizontal and one vertical bit.
    /// </summary>
    enum AnimationAlignment
    {
            /// <summary>
            /// Zero means centred on both axes, so CENTER has no bit to mask for; it can only be
            /// recognised by comparing for equality.
            /// </summary>
            CENTER = 0,
            CENTER_LEFT = 1 << 0,
            CENTER_RIGHT = 1 << 1,
            TOP_CENTER = 1 << 2,
            /// <summary>
            /// Worked value: 1 &lt;&lt; 2 is 4 and 1 &lt;&lt; 0 is 1, so TOP_LEFT is 4 | 1 = 5.
            /// </summary>
            TOP_LEFT = 1 << 2 | 1 << 0,
            TOP_RIGHT = 1 << 2 | 1 << 1,
            BOTTOM_CENTER = 1 << 3,
            BOTTOM_LEFT = 1 << 3 | 1 << 0,
            /// <summary>
            /// BOTTOM_RIGHT is 8 | 2 = 10; no defined member sets left and right together, nor top
            /// and bottom together.
            /// </summary>
            BOTTOM_RIGHT = 1 << 3 | 1 << 1

    }

    /// <summary>
    /// Members take the implicit values 0 to 16 in declaration order, from POSITION_X to
    /// FILTER_COLOR. By default Json.NET writes enums as numbers, so with default settings
    /// inserting or reordering members changes the meaning of property names already saved in
    /// settings.
    /// </summary>
    public enum AnimationProperties 
     {
         /// <summary>
         /// Each Description text is the label GetDescription returns, for example "X Position" for
         /// POSITION_X.
         /// </summary>
         [Description("X Position")]
         POSITION_X,
         [Description("Y Position")]
         POSITION_Y,
         [Description("Height")]
         HEIGHT,
         [Description("Width")]
         WIDTH,
         [Description("Crop Bottom")]
         CROP_BOTTOM,
         [Description("Crop Left")]
         CROP_LEFT,
         [Description("Crop Right")]
         CROP_RIGHT,
         [Description("Crop Top")]
         CROP_TOP,
         [Description("Rotation")]
         ROTATION,
         [Description("Alignment")]
         ALIGNMENT,
         [Description("Opacity")]
         OPACITY,
         [Description("Gamma")]
         GAMMA,
         [Description("Contrast")]
         CONTRAST,
         [Description("Brightness")]
         BRIGHTNESS,
         [Description("Saturation")]
         SATURATION,
         [Description("Hue")]
         HUE,
         [Description("Filter Color")]
         FILTER_COLOR
    }
    public static class EnumExtensionMethods
    {
        /// <summary>
        /// Works on any enum, not only those declared here. Example: AnimationProperties.HEIGHT
        /// yields "Height"; AnimationAlignment.TOP_LEFT carries no Description, so it yields
        /// "TOP_LEFT". A null argument throws at the GetType call.
        /// </summary>
        public static string GetDescription(this Enum genericEnum)
        {
            // Get the type
            Type genericEnumType = genericEnum.GetType();

            // Get the member info for the specific member on the type
            System.Reflection.MemberInfo[] memberInfo = genericEnumType.GetMember(genericEnum.ToString());
            // A value with no named member, such as (AnimationAlignment)3, prints as "3";
            // GetMember then finds nothing and the method falls through to returning "3".
            if ((memberInfo != null && memberInfo.Length > 0))
            {

                // Get the Description attribute value for the member.
                var attributes = memberInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                // Only the first Description attribute is read, and only from the member itself,
                // not from the enum type.
                if (attributes != null && attributes.Count() > 0)
                {
                    // return value of the description attribute.
                    return ((System.ComponentModel.DescriptionAttribute)attributes.ElementAt(0)).Description;
                }
            }

            // If there are no Description attributes just return the enum value
            return genericEnum.ToString();
        }
        /// <summary>
        /// Maps a virtual key code to the OBS_KEY_ name string for the same key. Letters, digits
        /// and function keys map one to one; punctuation keys map by the character they carry, such
        /// as OEM_2 to SLASH and OEM_1 to SEMICOLON; mouse buttons and media keys are covered too.
        /// The result is empty, never null, for unlisted codes.
        /// </summary>
        public static string ToOBSKey(this VirtualKeyCode code)
        {
            // Case order does not matter, since each case label is a distinct code and returns at
            // once.
            switch (code)
            {
                case VirtualKeyCode.RETURN: return "OBS_KEY_RETURN";
                case VirtualKeyCode.ESCAPE: return "OBS_KEY_ESCAPE";
                case VirtualKeyCode.TAB: return "OBS_KEY_TAB";
                // Several key names differ from the code names, so match by key rather than
                // spelling: BACK becomes BACKSPACE, SNAPSHOT becomes PRINT and CAPITAL becomes
                // CAPSLOCK.
                case VirtualKeyCode.BACK: return "OBS_KEY_BACKSPACE";
                case VirtualKeyCode.INSERT: return "OBS_KEY_INSERT";
                case VirtualKeyCode.DELETE: return "OBS_KEY_DELETE";
                case VirtualKeyCode.PAUSE: return "OBS_KEY_PAUSE";
                // SNAPSHOT and PRINT both return "OBS_KEY_PRINT", so the mapping cannot be
                // inverted for these two codes.
                case VirtualKeyCode.SNAPSHOT: return "OBS_KEY_PRINT";
                case VirtualKeyCode.CLEAR: return "OBS_KEY_CLEAR";
                case VirtualKeyCode.HOME: return "OBS_KEY_HOME";
                case VirtualKeyCode.END: return "OBS_KEY_END";
                case VirtualKeyCode.LEFT: return "OBS_KEY_LEFT";
                case VirtualKeyCode.UP: return "OBS_KEY_UP";
                case VirtualKeyCode.RIGHT: return "OBS_KEY_RIGHT";
                case VirtualKeyCode.DOWN: return "OBS_KEY_DOWN";
                // PRIOR and NEXT are the page-up and page-down keys.
                case VirtualKeyCode.PRIOR: return "OBS_KEY_PAGEUP";
                case VirtualKeyCode.NEXT: return "OBS_KEY_PAGEDOWN";
                case VirtualKeyCode.SHIFT: return "OBS_KEY_SHIFT";
                case VirtualKeyCode.CONTROL: return "OBS_KEY_CONTROL";
                // MENU is the generic Alt key, hence OBS_KEY_ALT; the side-specific LMENU and
                // RMENU further down keep their own names.
                case VirtualKeyCode.MENU: return "OBS_KEY_ALT";
                case VirtualKeyCode.CAPITAL: return "OBS_KEY_CAPSLOCK";
                case VirtualKeyCode.NUMLOCK: return "OBS_KEY_NUMLOCK";
                case VirtualKeyCode.SCROLL: return "OBS_KEY_SCROLLLOCK";
                case VirtualKeyCode.F1: return "OBS_KEY_F1";
                case VirtualKeyCode.F2: return "OBS_KEY_F2";
                case VirtualKeyCode.F3: return "OBS_KEY_F3";
                case VirtualKeyCode.F4: return "OBS_KEY_F4";
                case VirtualKeyCode.F5: return "OBS_KEY_F5";
                case VirtualKeyCode.F6: return "OBS_KEY_F6";
                case VirtualKeyCode.F7: return "OBS_KEY_F7";
                case VirtualKeyCode.F8: return "OBS_KEY_F8";
                case VirtualKeyCode.F9: return "OBS_KEY_F9";
                case VirtualKeyCode.F10: return "OBS_KEY_F10";
                case VirtualKeyCode.F11: return "OBS_KEY_F11";
                case VirtualKeyCode.F12: return "OBS_KEY_F12";
                case VirtualKeyCode.F13: return "OBS_KEY_F13";
                case VirtualKeyCode.F14: return "OBS_KEY_F14";
                case VirtualKeyCode.F15: return "OBS_KEY_F15";
                case VirtualKeyCode.F16: return "OBS_KEY_F16";
                case VirtualKeyCode.F17: return "OBS_KEY_F17";
                case VirtualKeyCode.F18: return "OBS_KEY_F18";
                case VirtualKeyCode.F19: return "OBS_KEY_F19";
                case VirtualKeyCode.F20: return "OBS_KEY_F20";
                case VirtualKeyCode.F21: return "OBS_KEY_F21";
                case VirtualKeyCode.F22: return "OBS_KEY_F22";
                case VirtualKeyCode.F23: return "OBS_KEY_F23";
                case VirtualKeyCode.F24: return "OBS_KEY_F24";
                case VirtualKeyCode.SPACE: return "OBS_KEY_SPACE";
                // OEM_7 is the quote key and OEM_3 further down is the backtick and tilde key on a
                // US layout, hence APOSTROPHE and ASCIITILDE.
                case VirtualKeyCode.OEM_7: return "OBS_KEY_APOSTROPHE";
                case VirtualKeyCode.OEM_PLUS: return "OBS_KEY_PLUS";
                case VirtualKeyCode.OEM_COMMA: return "OBS_KEY_COMMA";
                case VirtualKeyCode.OEM_MINUS: return "OBS_KEY_MINUS";
                case VirtualKeyCode.OEM_PERIOD: return "OBS_KEY_PERIOD";
                case VirtualKeyCode.OEM_2: return "OBS_KEY_SLASH";
                case VirtualKeyCode.VK_0: return "OBS_KEY_0";
                case VirtualKeyCode.VK_1: return "OBS_KEY_1";
                case VirtualKeyCode.VK_2: return "OBS_KEY_2";
                case VirtualKeyCode.VK_3: return "OBS_KEY_3";
                case VirtualKeyCode.VK_4: return "OBS_KEY_4";
                case VirtualKeyCode.VK_5: return "OBS_KEY_5";
                case VirtualKeyCode.VK_6: return "OBS_KEY_6";
                case VirtualKeyCode.VK_7: return "OBS_KEY_7";
                case VirtualKeyCode.VK_8: return "OBS_KEY_8";
                case VirtualKeyCode.VK_9: return "OBS_KEY_9";
                // Numeric keypad operator keys map to the NUM-prefixed names, distinct from
                // OEM_PLUS and OEM_MINUS on the main keyboard.
                case VirtualKeyCode.MULTIPLY: return "OBS_KEY_NUMASTERISK";
                case VirtualKeyCode.ADD: return "OBS_KEY_NUMPLUS";
                case VirtualKeyCode.SUBTRACT: return "OBS_KEY_NUMMINUS";
                case VirtualKeyCode.DECIMAL: return "OBS_KEY_NUMPERIOD";
                case VirtualKeyCode.DIVIDE: return "OBS_KEY_NUMSLASH";
                // Keypad digits get NUM0 to NUM9, separate from the top-row VK_0 to VK_9 mapped
                // above.
                case VirtualKeyCode.NUMPAD0: return "OBS_KEY_NUM0";
                case VirtualKeyCode.NUMPAD1: return "OBS_KEY_NUM1";
                case VirtualKeyCode.NUMPAD2: return "OBS_KEY_NUM2";
                case VirtualKeyCode.NUMPAD3: return "OBS_KEY_NUM3";
                case VirtualKeyCode.NUMPAD4: return "OBS_KEY_NUM4";
                case VirtualKeyCode.NUMPAD5: return "OBS_KEY_NUM5";
                case VirtualKeyCode.NUMPAD6: return "OBS_KEY_NUM6";
                case VirtualKeyCode.NUMPAD7: return "OBS_KEY_NUM7";
                case VirtualKeyCode.NUMPAD8: return "OBS_KEY_NUM8";
                case VirtualKeyCode.NUMPAD9: return "OBS_KEY_NUM9";
                case VirtualKeyCode.OEM_1: return "OBS_KEY_SEMICOLON";
                case VirtualKeyCode.VK_A: return "OBS_KEY_A";
                case VirtualKeyCode.VK_B: return "OBS_KEY_B";
                case VirtualKeyCode.VK_C: return "OBS_KEY_C";
                case VirtualKeyCode.VK_D: return "OBS_KEY_D";
                case VirtualKeyCode.VK_E: return "OBS_KEY_E";
                case VirtualKeyCode.VK_F: return "OBS_KEY_F";
                case VirtualKeyCode.VK_G: return "OBS_KEY_G";
                case VirtualKeyCode.VK_H: return "OBS_KEY_H";
                case VirtualKeyCode.VK_I: return "OBS_KEY_I";
                case VirtualKeyCode.VK_J: return "OBS_KEY_J";
                case VirtualKeyCode.VK_K: return "OBS_KEY_K";
                case VirtualKeyCode.VK_L: return "OBS_KEY_L";
                case VirtualKeyCode.VK_M: return "OBS_KEY_M";
                case VirtualKeyCode.VK_N: return "OBS_KEY_N";
                case VirtualKeyCode.VK_O: return "OBS_KEY_O";
                case VirtualKeyCode.VK_P: return "OBS_KEY_P";
                case VirtualKeyCode.VK_Q: return "OBS_KEY_Q";
                case VirtualKeyCode.VK_R: return "OBS_KEY_R";
                case VirtualKeyCode.VK_S: return "OBS_KEY_S";
                case VirtualKeyCode.VK_T: return "OBS_KEY_T";
                case VirtualKeyCode.VK_U: return "OBS_KEY_U";
                case VirtualKeyCode.VK_V: return "OBS_KEY_V";
                case VirtualKeyCode.VK_W: return "OBS_KEY_W";
                case VirtualKeyCode.VK_X: return "OBS_KEY_X";
                case VirtualKeyCode.VK_Y: return "OBS_KEY_Y";
                case VirtualKeyCode.VK_Z: return "OBS_KEY_Z";
                case VirtualKeyCode.OEM_4: return "OBS_KEY_BRACKETLEFT";
                case VirtualKeyCode.OEM_5: return "OBS_KEY_BACKSLASH";
                case VirtualKeyCode.OEM_6: return "OBS_KEY_BRACKETRIGHT";
                case VirtualKeyCode.OEM_3: return "OBS_KEY_ASCIITILDE";
                // CONVERT, NONCONVERT, HANJA and KANA are input-method keys for East Asian
                // layouts; HANJA maps to KANJI and KANA to HANGUL.
                case VirtualKeyCode.CONVERT: return "OBS_KEY_HENKAN";
                case VirtualKeyCode.NONCONVERT: return "OBS_KEY_MUHENKAN";
                case VirtualKeyCode.HANJA: return "OBS_KEY_KANJI";
                case VirtualKeyCode.KANA: return "OBS_KEY_HANGUL";
                // OEM_102 is the extra key between left Shift and Z on 102-key keyboards.
                case VirtualKeyCode.OEM_102: return "OBS_KEY_BACKSLASH_RT102";
                // Mouse buttons are treated as keys too: left, right and middle become MOUSE1 to
                // MOUSE3, the two extra side buttons MOUSE4 and MOUSE5.
                case VirtualKeyCode.LBUTTON: return "OBS_KEY_MOUSE1";
                case VirtualKeyCode.RBUTTON: return "OBS_KEY_MOUSE2";
                case VirtualKeyCode.MBUTTON: return "OBS_KEY_MOUSE3";
                case VirtualKeyCode.XBUTTON1: return "OBS_KEY_MOUSE4";
                case VirtualKeyCode.XBUTTON2: return "OBS_KEY_MOUSE5";
                // From CANCEL through SEPARATOR each code keeps its own name after the OBS_KEY_
                // prefix.
                case VirtualKeyCode.CANCEL: return "OBS_KEY_CANCEL";
                case VirtualKeyCode.JUNJA: return "OBS_KEY_JUNJA";
                case VirtualKeyCode.FINAL: return "OBS_KEY_FINAL";
                case VirtualKeyCode.ACCEPT: return "OBS_KEY_ACCEPT";
                case VirtualKeyCode.MODECHANGE: return "OBS_KEY_MODECHANGE";
                case VirtualKeyCode.SELECT: return "OBS_KEY_SELECT";
                case VirtualKeyCode.PRINT: return "OBS_KEY_PRINT";
                case VirtualKeyCode.EXECUTE: return "OBS_KEY_EXECUTE";
                case VirtualKeyCode.HELP: return "OBS_KEY_HELP";
                case VirtualKeyCode.LWIN: return "OBS_KEY_LWIN";
                case VirtualKeyCode.RWIN: return "OBS_KEY_RWIN";
                case VirtualKeyCode.APPS: return "OBS_KEY_APPS";
                case VirtualKeyCode.SLEEP: return "OBS_KEY_SLEEP";
                case VirtualKeyCode.SEPARATOR: return "OBS_KEY_SEPARATOR";
                // Left and right modifier codes keep separate names, alongside the generic SHIFT,
                // CONTROL and MENU handled above.
                case VirtualKeyCode.LSHIFT: return "OBS_KEY_LSHIFT";
                case VirtualKeyCode.RSHIFT: return "OBS_KEY_RSHIFT";
                case VirtualKeyCode.LCONTROL: return "OBS_KEY_LCONTROL";
                case VirtualKeyCode.RCONTROL: return "OBS_KEY_RCONTROL";
                case VirtualKeyCode.LMENU: return "OBS_KEY_LMENU";
                case VirtualKeyCode.RMENU: return "OBS_KEY_RMENU";
                // Browser, volume, media and launch keys map to OBS_KEY_ plus the code name
                // unchanged.
                case VirtualKeyCode.BROWSER_BACK: return "OBS_KEY_BROWSER_BACK";
                case VirtualKeyCode.BROWSER_FORWARD: return "OBS_KEY_BROWSER_FORWARD";
                case VirtualKeyCode.BROWSER_REFRESH: return "OBS_KEY_BROWSER_REFRESH";
                case VirtualKeyCode.BROWSER_STOP: return "OBS_KEY_BROWSER_STOP";
                case VirtualKeyCode.BROWSER_SEARCH: return "OBS_KEY_BROWSER_SEARCH";
                case VirtualKeyCode.BROWSER_FAVORITES: return "OBS_KEY_BROWSER_FAVORITES";
                case VirtualKeyCode.BROWSER_HOME: return "OBS_KEY_BROWSER_HOME";
                case VirtualKeyCode.VOLUME_MUTE: return "OBS_KEY_VOLUME_MUTE";
                case VirtualKeyCode.VOLUME_DOWN: return "OBS_KEY_VOLUME_DOWN";
                case VirtualKeyCode.VOLUME_UP: return "OBS_KEY_VOLUME_UP";
                case VirtualKeyCode.MEDIA_NEXT_TRACK: return "OBS_KEY_MEDIA_NEXT_TRACK";
                case VirtualKeyCode.MEDIA_PREV_TRACK: return "OBS_KEY_MEDIA_PREV_TRACK";
                case VirtualKeyCode.MEDIA_STOP: return "OBS_KEY_MEDIA_STOP";
                case VirtualKeyCode.MEDIA_PLAY_PAUSE: return "OBS_KEY_MEDIA_PLAY_PAUSE";
                case VirtualKeyCode.LAUNCH_MAIL: return "OBS_KEY_LAUNCH_MAIL";
                case VirtualKeyCode.LAUNCH_MEDIA_SELECT: return "OBS_KEY_LAUNCH_MEDIA_SELECT";
                case VirtualKeyCode.LAUNCH_APP1: return "OBS_KEY_LAUNCH_APP1";
                case VirtualKeyCode.LAUNCH_APP2: return "OBS_KEY_LAUNCH_APP2";
                // From here on each code likewise maps to OBS_KEY_ plus its own name unchanged.
                case VirtualKeyCode.OEM_8: return "OBS_KEY_OEM_8";
                case VirtualKeyCode.PROCESSKEY: return "OBS_KEY_PROCESSKEY";
                case VirtualKeyCode.PACKET: return "OBS_KEY_PACKET";
                case VirtualKeyCode.ATTN: return "OBS_KEY_ATTN";
                case VirtualKeyCode.CRSEL: return "OBS_KEY_CRSEL";
                case VirtualKeyCode.EXSEL: return "OBS_KEY_EXSEL";
                case VirtualKeyCode.EREOF: return "OBS_KEY_EREOF";
                case VirtualKeyCode.PLAY: return "OBS_KEY_PLAY";
                case VirtualKeyCode.ZOOM: return "OBS_KEY_ZOOM";
                case VirtualKeyCode.NONAME: return "OBS_KEY_NONAME";
                case VirtualKeyCode.PA1: return "OBS_KEY_PA1";
                case VirtualKeyCode.OEM_CLEAR: return "OBS_KEY_OEM_CLEAR";
                default:
                    {
                        // Unlisted codes, including any value with no named member, are logged at
                        // warning level with the code's text so gaps in the table show up in the
                        // log.
                        Logging.Logger.Instance.LogMessage(Logging.TracingLevel.WARN, $"ToOBSKey: Unsupported value {code}");
                        break;
                    }
            }
            // Reached only from the default branch, since every listed case returns directly; the
            // caller gets an empty string rather than null.
            return "";
        }
    }
}
