/*
 * Draws a full-screen loading view: a black background, a 200-pixel logo, and a row of squares
 * that grows by one about every second. Update subtracts frame time from timeDot and lengthens
 * sLoading when it runs out, and Paint draws one square per character of sLoading. The length of
 * that string is the only animation state.
 */
namespace MelveLor
{
    public class LoadingScr : MyScreen
    {
        private string sLoading = ".";

        private float timeDot = -1f;

        private int wlogo;

        private int hlogo;

        public static LoadingScr me;

        public LoadingScr()
        {
            this.x = 0;
            this.y = 0;
            this.w = CanvasBraroLin.w;
            this.h = CanvasBraroLin.h;
            this.wlogo = 200;
            this.hlogo = 200;
        }

        public static LoadingScr gI()
        {
            LoadingScr result;
            if (LoadingScr.me == null)
            {
                LoadingScr.me = new LoadingScr();
                result = LoadingScr.me;
            }
            else
            {
                result = LoadingScr.me;
            }
            return result;
        }

        public override void Show()
        {
            this.sLoading = ".";
            base.Show();
        }

        public override void Paint(MyGraphics g)
        {
            base.Paint(g);
            CanvasBraroLin.ResetTrans(g);
            g.setColor(ResGame.Black);
            g.fillRect(this.x - 20, this.y - 20, this.w + 40, this.h + 40);
            g.drawScaleHigherImg(ResGame.logo, this.x + this.w / 2 - 100, this.y + 50, 200f, 200f, 0);
            g.setColor(ResGame.Brarolin);
            for (int i = 0; i < this.sLoading.Length; i++)
            {
                g.fillRect(this.x + this.w / 2 - 75 + i * 35, this.y + 360, 20f, 20f);
            }
        }

        public override void Update()
        {
            // timeDot starts at -1, so the first Update adds a dot at once. Lengths go 2, 3, 4,
            // then 5 is reset to 1, so one to four squares are shown.
            if (this.timeDot < 0f)
            {
                this.timeDot = 1f;
                this.sLoading += ".";
                if (this.sLoading.Length == 5)
                {
                    this.sLoading = ".";
                }
            }
            else
            {
                this.timeDot -= UnityEngine.Time.deltaTime;
            }
        }
    }
}
