/*
 * Runs the game headless: loads StartMenu (build index 0), then steps 0.1-second frames, printing
 * each customer line, until GameFinish is the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Does the Unity player's part.
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        // The queued scene is built at this frame's end, so MenuManager exists for the next line.
        Engine.Frame(0.1f);
        Object.FindObjectOfType<MenuManager>().PlayGame();
        string said = null;
        while (SceneManager.GetActiveScene().name != "GameFinish")
        {
            Engine.Frame(0.1f);
            // Prints each customer's text once the speech bubble shows it whole.
            GameController controller = Object.FindObjectOfType<GameController>();
            string text = controller ? controller._SpeachBubble.text : said;
            // Without a controller, text equals said, so Customers is never read.
            if (text != said && controller.Customers.Exists(c => c.InText == text || c.OutText == text))
            {
                said = text;
                System.Console.WriteLine($"[says] {said}");
            }
        }
    }
}
