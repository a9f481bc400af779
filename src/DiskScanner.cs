using System;

namespace jalriRen
{
    // SKELETON: compiles only; its issue fills it.
    internal class DiskScanner
    {
        public event Action<bool> ThreadFinished;

        public DiskScanner(ScanParams scanParams)
        {
        }

        public void Start()
        {
            ThreadFinished?.Invoke(false);
        }

        public void RequestStop()
        {
        }

        public void Pause()
        {
        }

        public void Continue()
        {
        }

        public bool IsAlive()
        {
            return false;
        }
    }
}
