using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>Height of one option row in a tab; the tab's mask shows five rows a page.</summary>
        const float MenuRowHeight = 60f;

        /// <summary>
        /// The pause menu a level holds, on a canvas of its own: the colour scheme the rows read, the
        /// main menu (New Game, Options, Exit, and the help bar for the scheme in use), the options
        /// menu with its six category buttons, its six tabs and their rows (each tab resets its group
        /// with the Reset input), the popup that asks, the savegame deleter popup, and the pointer
        /// drawn while the cursor is free. scrPauseMenu comes last, so that every menu under it has
        /// woken before it hides them. Returns the scrPauseMenu.
        /// </summary>
        public static scrPauseMenu PauseMenu()
        {
            scrPauseMenu pause = null;
            EngineHost.Build(() =>
            {
                var canvas = UI(null, "MenuCanvas");
                canvas.AddComponent<Canvas>();
                var scheme = ScriptableObject.CreateInstance<MenuColorScheme>();
                scheme.name = "Menu Color Scheme";
                scheme.LightFontColor = Color.white;
                scheme.DarkFontColor = new Color(0.2f, 0.15f, 0.25f);
                scheme.HighlightedFontColor = new Color(1f, 0.85f, 0.3f);
                scheme.ButtonColor = new Color(0.55f, 0.4f, 0.75f);
                scheme.PressedButtonColor = new Color(0.8f, 0.55f, 0.9f);
                scheme.DisabledButtonColor = new Color(0.5f, 0.5f, 0.5f);
                scheme.BackgroundColor = new Color(0.3f, 0.2f, 0.4f);
                scheme.DarkBackgroundColor = new Color(0.15f, 0.1f, 0.2f, 0.8f);
                var picker = canvas.AddComponent<MenuColorSchemePicker>();
                typeof(MenuColorSchemePicker).GetField("colorScheme", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(picker, scheme);

                var root = UI(canvas, "PauseMenu");
                var popup = MenuPopup(root, scheme);
                var options = OptionsMenuPanel(root, scheme, popup);
                MainMenuPanel(root, scheme, options);
                var cursor = UI(canvas, "Cursor");
                cursor.AddComponent<Image>();
                cursor.AddComponent<scrCursor>();

                root.AddComponent<AudioSource>().clip = AudioClip.Create("buttonClick", 4410, 1, 44100, false);
                pause = root.AddComponent<scrPauseMenu>();
                pause.ButtonClickSfx = root.GetComponent<AudioSource>();
            });
            return pause;
        }

        /// <summary>The main menu: its backgrounds, the help bar and the New Game, Options and Exit buttons.</summary>
        static MainMenu MainMenuPanel(GameObject parent, MenuColorScheme scheme, OptionsMenu options)
        {
            var go = UI(parent, "MainMenu");
            go.AddComponent<CanvasGroup>();
            var backgrounds = new[] { UI(go, "Background").AddComponent<Image>(), UI(go, "BackgroundPattern").AddComponent<Image>() };
            backgrounds[0].color = new Color(1, 1, 1, 0.8f);
            backgrounds[1].color = new Color(1, 1, 1, 0.4f);
            var helpbar = UI(go, "Helpbar").AddComponent<CanvasGroup>();
            var controlBar = helpbar.gameObject.AddComponent<ControlBar>();
            controlBar.KeyboardMouseBar = UI(helpbar.gameObject, "KeyboardMouseBar").AddComponent<CanvasGroup>();
            controlBar.ControllerBar = UI(helpbar.gameObject, "ControllerBar").AddComponent<CanvasGroup>();
            var menu = go.AddComponent<MainMenu>();
            menu.Background = backgrounds;
            menu.Helpbar = helpbar;
            menu.NewGameButton = MenuButton(go, "NewGameButton", "New Game", new Vector2(0, 100), scheme);
            menu.OptionsButton = MenuButton(go, "OptionsButton", "Options", new Vector2(0, 0), scheme);
            menu.ExitButton = MenuButton(go, "ExitButton", "Exit", new Vector2(0, -100), scheme);
            menu.Default = menu.NewGameButton;
            menu.OptionsMenu = options;
            return menu;
        }

        /// <summary>The options menu: the category buttons along its header, a tab under each, and Back.</summary>
        static OptionsMenu OptionsMenuPanel(GameObject parent, MenuColorScheme scheme, PopupMenu popup)
        {
            var go = UI(parent, "OptionsMenu");
            go.AddComponent<CanvasGroup>();
            var background = UI(go, "Background").AddComponent<Image>();
            var header = UI(go, "Header");
            var menu = go.AddComponent<OptionsMenu>();
            menu.BackgroundImages = new[] { background };
            menu.OpenScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
            menu.Popup = popup;
            menu.NavigationScrollbar = UI(go, "Scrollbar").AddComponent<Scrollbar>();

            menu.GameplayButton = MenuButton(header, "GameplayButton", "Gameplay", new Vector2(-500, 300), scheme);
            menu.GraphicsButton = MenuButton(header, "GraphicsButton", "Graphics", new Vector2(-300, 300), scheme);
            menu.AudioButton = MenuButton(header, "AudioButton", "Audio", new Vector2(-100, 300), scheme);
            menu.SavegameButton = MenuButton(header, "SavegameButton", "Savegame", new Vector2(100, 300), scheme);
            menu.KBMButton = MenuButton(header, "KBMButton", "Keyboard", new Vector2(300, 300), scheme);
            menu.ControllerButton = MenuButton(header, "ControllerButton", "Controller", new Vector2(500, 300), scheme);
            menu.BackButton = MenuButton(go, "BackButton", "Back", new Vector2(0, -350), scheme);
            menu.Default = menu.GameplayButton;

            menu.GameplayMenu = MenuTab(go, "GameplayMenu", ResetGroup.Gameplay, layout =>
            {
                MenuList(layout, "Language", 0, scheme);
                MenuSlider(layout, "CameraFov", 1);
                MenuSlider(layout, "CameraSensitivity", 2);
            });
            menu.GraphicsMenu = MenuTab(go, "GraphicsMenu", ResetGroup.Graphics, layout =>
            {
                int row = 0;
                MenuList(layout, GameOptions.ResolutionOptionName, row++, scheme);
                MenuList(layout, "FullscreenMode", row++, scheme);
                MenuList(layout, "VSync", row++, scheme);
                MenuSlider(layout, "MaxFramerate", row++);
                MenuList(layout, "AntiAliasing", row++, scheme);
                MenuList(layout, "ShadowResolution", row++, scheme);
                MenuList(layout, "TextureQuality", row++, scheme);
                MenuSlider(layout, "LevelOfDetail", row++);
                MenuList(layout, "SoftParticles", row++, scheme);
            });
            menu.AudioMenu = MenuTab(go, "AudioMenu", ResetGroup.Audio, layout =>
            {
                MenuSlider(layout, "MasterVolume", 0);
                MenuSlider(layout, "MusicVolume", 1);
                MenuSlider(layout, "SFXVolume", 2);
                MenuSlider(layout, "EnvVolume", 3);
            });
            menu.SavegameMenu = MenuTab(go, "SavegameMenu", null, layout =>
            {
                var row = MenuRow<ButtonContainer>(layout, "", 0);
                row.Button = MenuButton(row.gameObject, "DeleteSaveButton", "Delete save", Vector2.zero, scheme);
                var open = row.gameObject.AddComponent<scrOpenMenu>();
                open.Target = MenuSavegameDeleterPopup(parent, scheme);
                row.Button.OnClickFinished.AddListener(open.Open);
            });
            menu.KBMMenu = MenuTab(go, "KBMMenu", ResetGroup.KeyboardMouse, layout => MenuRebinder(layout, "Jump", "KeyboardMouse", 0));
            menu.ControllerMenu = MenuTab(go, "ControllerMenu", ResetGroup.Gamepad, layout => MenuRebinder(layout, "Jump", "Controller", 0));
            return menu;
        }

        /// <summary>The popup that asks a question with OK and Cancel.</summary>
        static PopupMenu MenuPopup(GameObject parent, MenuColorScheme scheme)
        {
            var go = UI(parent, "Popup");
            go.AddComponent<CanvasGroup>();
            var popup = go.AddComponent<PopupMenu>();
            popup.Text = UI(go, "Text").AddComponent<TextMeshProUGUI>();
            popup.OKButton = MenuButton(go, "OKButton", "OK", new Vector2(-150, -100), scheme);
            popup.CancelButton = MenuButton(go, "CancelButton", "Cancel", new Vector2(150, -100), scheme);
            popup.OKButton.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = popup.CancelButton };
            popup.CancelButton.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = popup.OKButton };
            popup.Default = popup.OKButton;
            return popup;
        }

        /// <summary>The popup that asks before the save is erased; its first child is the panel that scales.</summary>
        static SavegameDeleterPopupMenu MenuSavegameDeleterPopup(GameObject parent, MenuColorScheme scheme)
        {
            var go = UI(parent, "SavegameDeleterPopup");
            go.AddComponent<CanvasGroup>();
            var panel = UI(go, "Panel");
            panel.AddComponent<Image>();
            UI(panel, "Text").AddComponent<TextMeshProUGUI>().text = "Delete your save?";
            var popup = go.AddComponent<SavegameDeleterPopupMenu>();
            popup.OpenScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
            popup.OKButton = MenuButton(panel, "OKButton", "OK", new Vector2(-150, -100), scheme);
            popup.CancelButton = MenuButton(panel, "CancelButton", "Cancel", new Vector2(150, -100), scheme);
            popup.OKButton.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = popup.CancelButton };
            popup.CancelButton.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = popup.OKButton };
            popup.Default = popup.CancelButton;
            return popup;
        }

        /// <summary>One tab of the options menu: a mask over the layout of rows, the page arrows, and the
        /// reset of its group where it has one.</summary>
        static OptionsTabMenu MenuTab(GameObject parent, string name, ResetGroup? group, Action<GameObject> rows)
        {
            var go = UI(parent, name);
            // The options menu above is disabled while a tab is open.
            go.AddComponent<CanvasGroup>().ignoreParentGroups = true;
            var mask = UI(go, "Mask");
            ((RectTransform)mask.transform).sizeDelta = new Vector2(900, MenuRowHeight * 5);
            var layout = UI(mask, "Layout");
            rows(layout);
            var tab = go.AddComponent<OptionsTabMenu>();
            tab.LayoutObject = (RectTransform)layout.transform;
            tab.Mask = (RectTransform)mask.transform;
            tab.ArrowUp = MenuArrow(go, "ArrowUp", CustomArrow.ArrowDirection.UP, MenuRowHeight * 3);
            tab.ArrowDown = MenuArrow(go, "ArrowDown", CustomArrow.ArrowDirection.DOWN, -MenuRowHeight * 3);
            tab.OpenScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
            if (group.HasValue)
            {
                go.AddComponent<scrResetOptions>().Group = group.Value;
            }
            return tab;
        }

        static CustomArrow MenuArrow(GameObject parent, string name, CustomArrow.ArrowDirection direction, float y)
        {
            var go = UI(parent, name);
            ((RectTransform)go.transform).anchoredPosition = new Vector2(0, y);
            var arrow = go.AddComponent<CustomArrow>();
            arrow.Direction = direction;
            arrow.Image = go.AddComponent<Image>();
            return arrow;
        }

        /// <summary>A row of a tab: its background, its name (with the font animation) and the container.</summary>
        static T MenuRow<T>(GameObject layout, string optionName, int index) where T : OptionContainer
        {
            var go = UI(layout, optionName == "" ? typeof(T).Name : optionName);
            var rect = (RectTransform)go.transform;
            // Laid out from the top of the mask down, as a vertical layout group places them.
            rect.sizeDelta = new Vector2(900, MenuRowHeight - 10);
            rect.anchoredPosition = new Vector2(0, MenuRowHeight * 5 / 2 - rect.sizeDelta.y / 2 - index * MenuRowHeight);
            var background = UI(go, "Background").AddComponent<Image>();
            var label = UI(go, "Name");
            label.AddComponent<TextMeshProUGUI>().text = optionName;
            var font = label.AddComponent<FontAnimator>();
            var row = go.AddComponent<T>();
            row.OptionName = optionName;
            row.BackgroundImage = background;
            row.OptionNameText = font;
            return row;
        }

        /// <summary>A row that steps an option through its allowed values with two arrow buttons; its
        /// value text is localized.</summary>
        static ListOptionContainer MenuList(GameObject layout, string optionName, int index, MenuColorScheme scheme)
        {
            var row = MenuRow<ListOptionContainer>(layout, optionName, index);
            row.PreviousButton = MenuButton(row.gameObject, "PreviousButton", "<", new Vector2(150, 0), scheme);
            row.NextButton = MenuButton(row.gameObject, "NextButton", ">", new Vector2(400, 0), scheme);
            var text = UI(row.gameObject, "Value");
            row.OptionText = text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<scrLocalizedText>();
            return row;
        }

        /// <summary>A row that slides an option between its modifier's bounds.</summary>
        static SliderOptionContainer MenuSlider(GameObject layout, string optionName, int index)
        {
            var row = MenuRow<SliderOptionContainer>(layout, optionName, index);
            row.OptionSlider = UI(row.gameObject, "Slider").AddComponent<Slider>();
            row.SliderText = UI(row.gameObject, "Value").AddComponent<TextMeshProUGUI>();
            return row;
        }

        /// <summary>A row that rebinds one action on one scheme.</summary>
        static ButtonRebinder MenuRebinder(GameObject layout, string action, string scheme, int index)
        {
            var row = MenuRow<ButtonRebinder>(layout, "", index);
            row.Action = action;
            row.Scheme = scheme;
            Button(row.gameObject, action).UseActiveScheme = false;
            return row;
        }

        /// <summary>A menu button: its image (with the outline that pulses on hover), drop shadow and label.</summary>
        static CustomButton MenuButton(GameObject parent, string name, string label, Vector2 position, MenuColorScheme scheme)
        {
            var go = UI(parent, name);
            var rect = (RectTransform)go.transform;
            rect.anchoredPosition = position;
            rect.sizeDelta = new Vector2(180, 50);
            var shadow = UI(go, "DropShadow").AddComponent<Image>();
            var image = UI(go, "Image").AddComponent<Image>();
            image.gameObject.AddComponent<Outline>();
            UI(image.gameObject, "Text").AddComponent<TextMeshProUGUI>().text = label;
            var button = go.AddComponent<CustomButton>();
            button.ButtonImage = image;
            button.DropShadowImage = shadow;
            button.DefaultColor = scheme.ButtonColor;
            button.PressedColor = scheme.PressedButtonColor;
            button.ClickCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            return button;
        }
    }
}
