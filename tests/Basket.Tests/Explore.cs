using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Xunit.Abstractions;
using static Basket.Tests.GameDriver;

namespace Basket.Tests
{
    public class Explore
    {
        ITestOutputHelper o;
        public Explore(ITestOutputHelper o) { this.o = o; }
        object F(string n) => typeof(Dunk).GetField(n, BindingFlags.NonPublic|BindingFlags.Instance).GetValue(Managers.dunk);
        [Fact]
        public void DunkSolo()
        {
            ToMainMenu();
            MenuChoose(0);
            MenuChoose(0);
            TickUntil(() => Shows("Models/ChooseAvatar") && Managers.menus.AnyActivatedScreen);
            Press(Buttons.A);
            TickUntil(() => Managers.dunk.Enabled);
            for (int t = 0; t < 3000 && Managers.dunk.Enabled; t++)
            {
                if (Shows("Models/buttons/") && t % 3 == 0) { o.WriteLine("PRESS " + SpriteBatch.LastScreen); AnswerPrompt(true); t += 12; }
                Tick();
                if (t % 10 == 0) o.WriteLine($"t={t} st={F("state")} r1={F("actionResult1")} r2={F("actionResult2")} a1={F("action1")} a2={F("action2")} x={Player.ByIndex(Managers.dunk.DunkerIndex).state.AvatarPos.X:0.0} anim={Player.ByIndex(Managers.dunk.DunkerIndex).avatar.CurrentType} {Player.ByIndex(Managers.dunk.DunkerIndex).avatar.CurrentAnimPositionSeconds:0.00} scr={SpriteBatch.LastScreen}");
            }
        }
    }
}
