using ColoredCrossroads;
using UnityEngine;

namespace Example
{
    /// <summary>The host's part: the root objects that the game's scenes held in the engine's scene files, built in
    /// code (the game creates everything else itself).</summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Main", BuildMain);
        }

        /// <summary>The field; under it the caravan (poster, parrot and chimney) and the half-opaque overlay beside it.</summary>
        static void BuildMain()
        {
            var field = new GameObject("Field");
            field.AddComponent<SpriteRenderer>();

            var caravan = Child(field, "Caravan", "Textures/Caravan/caravan", "Controllers/Caravan", 0f, 0f);
            caravan.AddComponent<CaravanSpriteHandler>();
            Child(caravan, "Poster", "Textures/Caravan/poster", "Controllers/Poster", -1.5f, 0.5f).AddComponent<PosterSpriteHandler>();
            Child(caravan, "Parrot", "Textures/Caravan/parrot", "Controllers/Parrot", 1.5f, 0.8f).AddComponent<ParrotSpriteHandler>();
            Child(caravan, "Chimney", "Textures/Caravan/chimney", "Controllers/Chimney", 0.5f, 2.2f).AddComponent<ChimneySpriteHandlerClick>();

            var overlay = Child(field, "Rect-half-opaque", "Textures/ColoredCrossroads/TransparentRect/Rect-half-opaque", "Controllers/RectHalfOpaque", 0f, 0f);
            overlay.GetComponent<SpriteRenderer>().sortingLayerName = "Drag";

            field.AddComponent<CCFieldHandler>();
        }

        static GameObject Child(GameObject parent, string name, string sprite, string controller, float x, float y)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(sprite);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Animator>().controller = controller;
            return go;
        }
    }
}
