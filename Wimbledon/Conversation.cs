using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public static class Conversation
    {
        public static bool Expired { get; set; }
        public static string Message { get; set; }
        public static bool MessageShown { get; set; }
        public static void StartConversation(int conversation, bool pauseGame)
        {
        }
    }
}
