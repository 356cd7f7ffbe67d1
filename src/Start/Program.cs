using System;
using UnityEngine;

namespace MideLix.CosplayCafe.Start
{
    /// <summary>
    /// The game's start: the player settings, the content, the scenes, then the player loop on the first scene.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Boot();
            Engine.Run("Preloader", Console.In);
        }

        public static void Boot()
        {
            Application.companyName = "MideLix";
            Application.productName = "Whipped and Steamy Cosplay Cafe";
            Content.Build();
            Scenes.Register();
        }
    }
}
