/*
 * Provides a single GameScr, created on the first gI call and returned on every later call; it
 * adds no drawing or input handling beyond what MyScreen has.
 */
namespace MelveLor
{
    public class GameScr : MyScreen
    {
        public static GameScr me;

        public GameScr()
        {
        }

        public static GameScr gI()
        {
            GameScr result;
            if (GameScr.me == null)
            {
                GameScr.me = new GameScr();
                result = GameScr.me;
            }
            else
            {
                result = GameScr.me;
            }
            return result;
        }
    }
}
