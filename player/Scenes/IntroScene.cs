// The "intro" scene: the two logos, the "and" between them and the intro camera, run by IntroScreen.
using TMPro;
using UnityEngine;

public static class IntroScene
{
    public static void Build()
    {
        Camera cam = Scenes.MakeCamera("IntroCamera", true, 5f);
        IntroScreen intro = Scenes.Make<IntroScreen>("IntroScreen");
        intro.mainCamera = cam;
        intro.dalteRiaSprite = Scenes.Make<SpriteRenderer>("FirstLogo", intro.transform, new Vector3(-3f, 0f, 0f));
        intro.ixmevikSprite = Scenes.Make<SpriteRenderer>("SecondLogo", intro.transform, new Vector3(3f, 0f, 0f));
        intro.andText = Scenes.Make<TextMeshPro>("AndText", intro.transform);
        intro.andText.text = "and";
    }
}
