/*
 * Gives screens a position and size and makes one screen current: Show stores itself in
 * CanvasBraroLin.currentScreen, and Close clears it whichever screen is current.
 */
namespace MelveLor
{
    public class MyScreen : BaseScr, IChatable
    {
        public int x;

        public int y;

        public int w;

        public int h;

        public MyScreen()
        {
        }

        public virtual void Show()
        {
            CanvasBraroLin.currentScreen = this;
        }

        public override void UpdateKey()
        {
        }

        public override void Update()
        {
        }

        public override void Paint(MyGraphics g)
        {
        }

        public virtual void Close()
        {
            CanvasBraroLin.currentScreen = null;
        }
    }
}
