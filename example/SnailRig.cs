using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>How many clothes the snail's shop sells: one for each slot the save keeps
        /// (generalGameData.snailBoughtClothes is padded to 32).</summary>
        const int SnailClothesCount = 32;

        /// <summary>
        /// Builds the snail's screen under the given parent (the SystemMaster's canvas), with every field
        /// its code reaches: the screen that flickers, the world of seven rooms (snail, kitchen, toilet,
        /// sport, shop, wardrobe, wallet) that slides under it, the text and speech bubble, the three
        /// buttons drawn beside the screen, the sprite lists, the sounds and the shop's stock.
        /// </summary>
        public static scrSnail Snail(Transform parent)
        {
            var root = SnailUi("Snail", parent, Vector2.zero);
            root.AddComponent<CanvasGroup>();
            var hider = root.AddComponent<scrUIhider>();
            var audio = root.AddComponent<AudioSource>();
            var snail = root.AddComponent<scrSnail>();
            snail.hider = hider;
            snail.audioSource = audio;

            // The screen, which the power-on and power-off flicker toggles.
            var screen = SnailUi("Screen", root.transform, Vector2.zero);
            screen.AddComponent<Image>().sprite = new Sprite { name = "sprSnailScreen" };
            snail.onScreen = screen;

            // The world: one room every worldWidth, slid by the moveRight/moveLeft states.
            var world = SnailUi("World", screen.transform, Vector2.zero);
            snail.world = world;
            var rooms = new Transform[7];
            string[] roomNames = { "Snail", "Kitchen", "Toilet", "Sport", "Shop", "Wardrobe", "Wallet" };
            for (int i = 0; i < rooms.Length; i++)
                rooms[i] = SnailUi("Room" + roomNames[i], world.transform, new Vector2(i * snail.worldWidth, 0)).transform;

            // Animations.
            snail.aniInvisible = SnailSprites("sprInvisible", 1);
            snail.aniHappy = SnailSprites("sprSnailHappy", 2);
            snail.aniOK = SnailSprites("sprSnailOK", 2);
            snail.aniSad = SnailSprites("sprSnailSad", 2);
            snail.aniSleep = SnailSprites("sprSnailSleep", 2);
            snail.aniPoop = SnailSprites("sprPoop", 2);
            snail.aniPoopDestroy = SnailSprites("sprPoopDestroy", 8);
            snail.aniGameWait = SnailSprites("sprGameWait", 2);
            snail.aniGameBall = SnailSprites("sprGameBall", 6);
            snail.aniGameHit = SnailSprites("sprGameHit", 3);
            snail.aniGameBallSky = SnailSprites("sprGameBallSky", 4);

            // Room 0: the snail, wearing its current clothes.
            snail.snailAnimator = SnailAnimator("SnailPet", rooms[0], Vector2.zero, snail.aniHappy);
            snail.clothingImage = SnailImage("Clothing", snail.snailAnimator.transform, Vector2.zero, snail.aniInvisible[0]);
            snail.happyTexts = new List<string> { "Привет!", "Мне хорошо!", "Погуляем?" };
            snail.sleepTexts = new List<string> { "Хр-р-р...", "Zzz..." };

            // Room 1: the food bowl.
            snail.sprFoodEmpty = new Sprite { name = "sprFoodEmpty" };
            snail.sprFoodFull = new Sprite { name = "sprFoodFull" };
            snail.imgFood = SnailImage("Food", rooms[1], new Vector2(0, -30), snail.sprFoodEmpty);

            // Room 2: up to three piles.
            snail.poops = new List<scrAnimateSpriteList>();
            for (int i = 0; i < 3; i++)
                snail.poops.Add(SnailAnimator("Poop" + i, rooms[2], new Vector2(-40 + i * 40, -30), snail.aniInvisible));

            // Room 3: the batting game.
            snail.gameImage = SnailAnimator("Game", rooms[3], Vector2.zero, snail.aniGameWait);
            snail.gameBallImage = SnailAnimator("GameBall", rooms[3], new Vector2(0, 30), snail.aniInvisible);

            // Rooms 4 and 5: the item for sale and the item chosen in the wardrobe.
            snail.shopImage = SnailImage("ShopItem", rooms[4], Vector2.zero, snail.aniInvisible[0]);
            snail.wardrobeImage = SnailImage("WardrobeItem", rooms[5], Vector2.zero, snail.aniInvisible[0]);
            snail.clothes = new List<Sprite>();
            snail.priceList = new List<int>();
            for (int i = 0; i < SnailClothesCount; i++)
            {
                snail.clothes.Add(new Sprite { name = "sprClothes" + i });
                snail.priceList.Add(50 + 25 * i);
            }

            // Text and speech bubble, over the world.
            snail.bubble = SnailImage("Bubble", screen.transform, new Vector2(0, 40), new Sprite { name = "sprBubble" });
            snail.textMesh = SnailUi("Text", screen.transform, new Vector2(0, 40)).AddComponent<TextMeshProUGUI>();

            // The device's buttons, beside the screen: they shrink while held.
            snail.buttonDive = SnailImage("ButtonDive", root.transform, new Vector2(-50, -90), new Sprite { name = "sprButtonDive" }).gameObject;
            snail.buttonJump = SnailImage("ButtonJump", root.transform, new Vector2(0, -90), new Sprite { name = "sprButtonJump" }).gameObject;
            snail.buttonAction = SnailImage("ButtonAction", root.transform, new Vector2(50, -90), new Sprite { name = "sprButtonAction" }).gameObject;

            // Sounds.
            snail.sndSnailHappy = SnailClip("sndSnailHappy", 0.5f);
            snail.sndSnailOK = SnailClip("sndSnailOK", 0.5f);
            snail.sndSnailSad = SnailClip("sndSnailSad", 0.5f);
            snail.sndSnailSleep = SnailClip("sndSnailSleep", 2f);
            snail.sndSnailDestroy = SnailClip("sndSnailDestroy", 0.2f);
            snail.sndSnailFeed = SnailClip("sndSnailFeed", 0.4f);
            snail.sndBlip = SnailClip("sndBlip", 0.1f);
            snail.sndBeep = SnailClip("sndBeep", 0.1f);
            snail.sndHit = SnailClip("sndHit", 0.3f);
            snail.sndMiss = SnailClip("sndMiss", 0.3f);
            return snail;
        }

        static GameObject SnailUi(string name, Transform parent, Vector2 position)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        static Image SnailImage(string name, Transform parent, Vector2 position, Sprite sprite)
        {
            var image = SnailUi(name, parent, position).AddComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        static scrAnimateSpriteList SnailAnimator(string name, Transform parent, Vector2 position, List<Sprite> frames)
        {
            var image = SnailImage(name, parent, position, frames[0]);
            var animator = image.gameObject.AddComponent<scrAnimateSpriteList>();
            animator.image = image;
            animator.frames = frames;
            return animator;
        }

        static List<Sprite> SnailSprites(string name, int count)
        {
            var list = new List<Sprite>();
            for (int i = 0; i < count; i++) list.Add(new Sprite { name = name + "_" + i });
            return list;
        }

        static AudioClip SnailClip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
