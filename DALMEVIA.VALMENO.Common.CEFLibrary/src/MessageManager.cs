/*
 * Lazily created, process-wide singleton with no members beyond its accessor. Instance uses
 * double-checked locking, so the lock is taken only while no instance exists yet.
 */
namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    public class MessageManager
    {
        private  static object _lockHelp = new object();
        private static MessageManager _resource = null;

        // 为了保证每次获取都是同一个实例
        public static MessageManager Instance()
        {
            if (_resource == null)
            {
                lock (_lockHelp)
                {
                    if (_resource == null)
                    {
                        _resource = new MessageManager();
                    }
                }
            }
            return _resource;
        }
    }
}
