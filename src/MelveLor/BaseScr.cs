/*
 * Defines empty virtual hooks for frame updates, fixed-step updates, key input, painting and
 * command actions, so a screen overrides only the ones it needs.
 */
namespace MelveLor
{
    public class BaseScr
    {
        public BaseScr()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void UpdateKey()
        {
        }

        public virtual void Paint(MyGraphics g)
        {
        }

        public virtual void CommandAction(int index)
        {
        }

        public virtual void KeyPressed(int keyCode)
        {
        }
    }
}
