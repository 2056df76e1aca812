/*
 * Fading state contract exposing a numeric fade code, tint color, volume and a flag for fading
 * music.
 */
namespace BorderDash {
using Microsoft.Xna.Framework;
using XELibrary4;

public interface IFadingState : IGameState {

        int FadeCode
        {
            get;
            set;
        }

        Color Color
        {
            get;
            set;
        }

        float Volume
        {
            get;
            set;
        }

        bool MusicFade
        {
            get;
            set;
        }

    }
}
