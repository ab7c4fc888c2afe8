/*
 * Registers builders for the "Main" and "Menu" scenes with Engine and, when a scene runs, creates
 * its root objects in code. Each sprite object comes from Child, which parents it by local
 * coordinates, places it and gives it a SpriteRenderer on the "Drag" layer, a BoxCollider2D and an
 * Animator with the given controller. Handlers go on after the children they sit over are built,
 * and the root handler is added last.
 */
using ColoredCrossroads;
using ColoredCrossroads.Menu;
using Common;
using Common.UserInput;
using UnityEngine;

namespace Example
{
    /// <summary>The host's part: the root objects that the game's scenes held in the engine's scene files, built in
    /// code (the game creates everything else itself).</summary>
    public static class Scenes
    {
        /// <summary>
        /// These are the names LoadScene is called with: Program's first argument or "Main", and
        /// MenuHandler loads "Main".
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Main", BuildMain);
            Engine.RegisterScene("Menu", BuildMenu);
        }

        /// <summary>The field; under it the caravan (poster, parrot and chimney) and the half-opaque overlay beside it.</summary>
        static void BuildMain()
        {
            var field = new GameObject("Field");
            // The field gets a renderer but no sprite and no collider.
            field.AddComponent<SpriteRenderer>();

            var caravan = Child(field, "Caravan", "Textures/Caravan/caravan", 6, "Controllers/Caravan", -30f, 0f);
            // Moves the caravan to z = -20; with the field at the origin its children at local z 0
            // also sit at -20, nearer than z 0, which UserInputManager's smallest-z rule puts in
            // front.
            caravan.transform.position = new Vector3(-30f, 0f, -20f);
            // Order 7 above the caravan's 6 on the same layer and z, so a press where a child
            // overlaps the caravan goes to the child.
            Child(caravan, "Poster", "Textures/Caravan/poster", 7, "Controllers/Poster", -1.2f, -0.3f).AddComponent<PosterSpriteHandler>();
            Child(caravan, "Parrot", "Textures/Caravan/parrot", 7, "Controllers/Parrot", 1.5f, 0.6f).AddComponent<ParrotSpriteHandler>();
            Child(caravan, "Chimney", "Textures/Caravan/chimney", 7, "Controllers/Chimney", 1.6f, 1.9f).AddComponent<ChimneySpriteHandlerClick>();
            caravan.AddComponent<CaravanSpriteHandler>();

            var overlay = new GameObject("Rect-half-opaque");
            // Passing false keeps the overlay at local (0, 0, 0); without Child it gets no
            // collider, so presses never hit it, and order 5 draws it below the caravan.
            overlay.transform.SetParent(field.transform, false);
            var renderer = overlay.AddComponent<SpriteRenderer>();
            renderer.sprite = Resources.Load<Sprite>("Textures/Caravan/rect-half-opaque");
            renderer.sortingLayerName = "Drag";
            renderer.sortingOrder = 5;
            overlay.AddComponent<Animator>().controller = "Controllers/RectHalfOpaque";
            overlay.AddComponent<MonoSpriteHandler>();

            // Added last, after the whole tree exists.
            field.AddComponent<CCFieldHandler>();
        }

        /// <summary>The menu; under it the caravan, the music and sounds buttons, the world button for Zoo and the exit.</summary>
        static void BuildMenu()
        {
            var menu = new GameObject("Menu");
            Child(menu, "Caravan", "Textures/Caravan/caravan", 6, "Controllers/MenuCaravan", -3f, -2f).AddComponent<CaravanHandler>();

            // No controller; Look shows a state only when the Animator reports one.
            var music = Child(menu, "Music", "Textures/Menu/music", 8, null, -8.5f, 4.6f).AddComponent<EventButtonMusicHandler>();
            // The two sprites MenuHandler switches between with SetDefaultSprite and
            // SetMuteSprite.
            music._defaultSprite = Resources.Load<Sprite>("Textures/Menu/music");
            music._muteSprite = Resources.Load<Sprite>("Textures/Menu/music-mute");
            var sounds = Child(menu, "Sounds", "Textures/Menu/sounds", 8, null, -7.3f, 4.6f).AddComponent<EventButtonSoundsHandler>();
            sounds._defaultSprite = Resources.Load<Sprite>("Textures/Menu/sounds");
            sounds._muteSprite = Resources.Load<Sprite>("Textures/Menu/sounds-mute");

            var zoo = Child(menu, "Zoo", "Textures/Menu/world-Zoo", 8, null, 4f, 1.5f).AddComponent<UserInputTriggerMessage>();
            zoo._messageName = "button-world-clicked";
            // Becomes the world argument of MenuHandler.GotoTheWorld, which parses it as a
            // WorldType name, so it must match one.
            zoo._messageCommand = "Zoo";
            Child(menu, "Exit", "Textures/Menu/exit", 8, null, 8.5f, 4.6f).AddComponent<UserInputTriggerMessage>()._messageName = "button-exit-clicked";

            // Added last because its Awake looks up the caravan and both mute buttons among the
            // children built above.
            menu.AddComponent<MenuHandler>();
        }

        static GameObject Child(GameObject parent, string name, string sprite, int order, string controller, float x, float y)
        {
            var go = new GameObject(name);
            // False keeps x and y as local coordinates under the parent.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Resources.Load<Sprite>(sprite);
            renderer.sortingLayerName = "Drag";
            renderer.sortingOrder = order;
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Animator>().controller = controller;
            return go;
        }
    }
}
