// The host's part, which the Unity editor holds in the real project: the menu scene (0), the lesson
// scene (1) and one game's Addressables content, built from the objects that the scripts find by name.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        /// <summary>
        /// Only stores the two scene builders, which run when a scene is loaded. The game's content
        /// is registered at once, because Addressables entries lie outside any scene and so stay
        /// when a scene load clears the objects.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene(0, Menu);
            Engine.RegisterScene(1, Lesson);
            Game();
        }

        /// <summary>
        /// With a null parent the new object is a root, as Item, Aula and Questao are before they
        /// become prefabs.
        /// </summary>
        static GameObject Child(string name, Transform parent)
        {
            var o = new GameObject(name);
            o.transform.parent = parent;
            return o;
        }

        static Text Label(string name, Transform parent) => Child(name, parent).AddComponent<Text>();

        /// <summary>
        /// Objects made here are woken only after the builder returns, so all of them exist before
        /// any is woken.
        /// </summary>
        static void Menu()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("ReadingFile").AddComponent<ReadingFile>();

            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Menu_EnterClass>();
            Child("ControlAnime", canvas.transform).AddComponent<Animator>();
            Label("txtClass", canvas.transform);
            foreach (string arrow in new[] { "Left", "Right", "Scroll" }) Child(arrow, canvas.transform).AddComponent<Button>();
            Child("Content Aulas", canvas.transform);

            // Item is built as a root and turned into a prefab, so it leaves the scene and only
            // its copies appear; Menu_CreateItens gets it as objModel, along with one sprite
            // loaded from Resources.
            GameObject item = Child("Item", null);
            item.AddComponent<Image>();
            item.AddComponent<Menu_Item>();
            GameObject items = Child("Itens", canvas.transform);
            items.AddComponent<CanvasGroup>();
            Menu_CreateItens createItens = items.AddComponent<Menu_CreateItens>();
            createItens.objModel = Engine.MakePrefab(item);
            createItens.sprites = new List<Sprite> { Resources.Load<Sprite>("Load") };

            // The lesson card: ClassControl.SetInformation fills the Text found under it, which is
            // the Nome child, tints its Image and turns its Button on or off.
            GameObject card = Child("Aula", null);
            card.AddComponent<Image>();
            card.AddComponent<Button>();
            card.AddComponent<ClassControl>();
            Label("Nome", card.transform);

            GameObject menu = new GameObject("MenuController");
            // MenuController and APIMenu share one object, because APIMenu reaches MenuController
            // through GetComponent to store the courses and lessons it lists.
            MenuController controller = menu.AddComponent<MenuController>();
            menu.AddComponent<APIMenu>();
            controller.prefabClass = Engine.MakePrefab(card);
            // Two colour groups; clara, the light colour, is the one ClassControl gives a card's
            // Image.
            controller.colorsGroup = new List<MenuController.ColorGroup>
            {
                new MenuController.ColorGroup { clara = new Color(0.6f, 0.8f, 1, 1), escura = new Color(0.1f, 0.3f, 0.6f, 1), contrastColor = Color.white },
                new MenuController.ColorGroup { clara = new Color(1, 0.8f, 0.6f, 1), escura = new Color(0.6f, 0.3f, 0.1f, 1), contrastColor = Color.white },
            };
        }

        /// <summary>
        /// The lesson scene, which GeneralScript.ResetExercise loads again; GeneralScript's Start
        /// downloads the pupil's face items as soon as the scene runs.
        /// </summary>
        static void Lesson()
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            new GameObject("GeneralScript").AddComponent<GeneralScript>();
            new GameObject("GameControl").AddComponent<GameControl>();

            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<CanvasGroup>();

            GameObject page = Child("2", canvas.transform);
            page.AddComponent<Animator>();
            GamePage gamePage = page.AddComponent<GamePage>();
            // These strings match the game registered in Game: Cores is the middle part of its
            // addresses, and gameName equals the gameName of its Info.
            gamePage.tagGame = "Cores";
            gamePage.gameName = "Cores <<v1>>";
            Label("Nome", page.transform);
            Label("Desc", page.transform);
            Child("StartGame", page.transform).AddComponent<Image>();
            Child("Fundo", page.transform).AddComponent<Image>();
            gamePage.circle = Child("Circle", page.transform).AddComponent<Image>();
            gamePage.particles = Child("Particles", page.transform).AddComponent<ParticleSystem>();
            Child("WinParticles", page.transform).AddComponent<ParticleSystem>();
            Child("WinParticlesLoop", page.transform).AddComponent<ParticleSystem>();

            // Questao is a prefab with a Text and an Icone Image child. endController gets it as
            // objQuestion, together with a sprite for wrong options and the red (0.9, 0.2, 0.2)
            // for them.
            GameObject question = Child("Questao", null);
            question.AddComponent<Text>();
            Child("Icone", question.transform).AddComponent<Image>();
            GameObject endScreen = Child("EndScreen", canvas.transform);
            endController end = endScreen.AddComponent<endController>();
            end.objQuestion = Engine.MakePrefab(question);
            end.wrongOpt = Resources.Load<Sprite>("Load");
            end.colorWrong = new Color(0.9f, 0.2f, 0.2f, 1);
            Label("txtAcertos", endScreen.transform);
            // Builds the chain Scroll Questoes, Viewport, Content under EndScreen, each one a
            // child of the one before.
            Child("Content", Child("Viewport", Child("Scroll Questoes", endScreen.transform).transform).transform);
            Child("ReiniciarBtn", endScreen.transform).AddComponent<Button>();

            // Ending is a root object with the name GeneralScript.FinishExercise looks for, and it
            // holds the EndingClassControl that method calls End on.
            GameObject ending = new GameObject("Ending");
            ending.AddComponent<Animator>();
            ending.AddComponent<EndingClassControl>();
            ending.AddComponent<EndingClassFace>();
            // MitsukuFace's Image and AudioSource sit on one child, Mitsuku; the clip loaded from
            // Resources goes on a separate child's AudioSource.
            MitsukuFace mitsuku = ending.AddComponent<MitsukuFace>();
            mitsuku.img = Child("Mitsuku", ending.transform).AddComponent<Image>();
            mitsuku.audio = mitsuku.img.gameObject.AddComponent<AudioSource>();
            Child("Image", ending.transform).AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("GamesSong/sunny");
            // The face is nested: Left_Eye under Rosto, Right_Eye under Left_Eye, and each eye
            // holds its own cheek.
            GameObject leftEye = Child("Left_Eye", Child("Rosto", ending.transform).transform);
            leftEye.AddComponent<Image>();
            GameObject rightEye = Child("Right_Eye", leftEye.transform);
            rightEye.AddComponent<Image>();
            Child("Bochecha_Right", rightEye.transform).AddComponent<Image>();
            Child("Bochecha", leftEye.transform).AddComponent<Image>();
        }

        /// <summary>The game "Cores": its Info with a tutorial, and the game itself, under the label jogo_cores.</summary>
        static void Game()
        {
            GameObject tutorial = new GameObject("Tutorial");
            tutorial.AddComponent<Text>().text = "Toque na tela para começar";
            GameObject info = new GameObject("Info");
            GameInfo gameInfo = info.AddComponent<GameInfo>();
            gameInfo.gameName = "Cores <<v1>>";
            gameInfo.gameDesc = "Toque nas cores certas";
            // The tutorial, a Text prefab, is handed to GameInfo rather than placed in any scene.
            gameInfo.tutorial = Engine.MakePrefab(tutorial);
            gameInfo.music = GameInfo.Music.jazzy;
            GameObject game = new GameObject("Jogo");
            game.AddComponent<Text>().text = "Jogo das cores";
            // Both addresses carry the label jogo_cores. Asking for the label's download size
            // therefore adds 2048 + 1048576 = 1050624 bytes, and downloading by the label sets
            // both counts to 0.
            Engine.AddAddressable("Games/Cores/Info", Engine.MakePrefab(info), 2048, "jogo_cores");
            Engine.AddAddressable("Games/Cores/Game", Engine.MakePrefab(game), 1048576, "jogo_cores");
        }
    }
}
