/*
 * Process-wide registry that maps a type to one object, reached through the single Instance. Every
 * access locks the dictionary so that registrations from different threads don't interleave.
 */
using System;
using System.Collections.Generic;

namespace DALMEVIA.VALMENO.Framework
{
    /// <summary>
    /// 进程内服务登记：主窗体、插件把自己按接口类型登记（IMainForm、IMainPage、IAppCenter），其它部分按类型取用。
    /// </summary>
    public class ServiceManager
    {
        private static readonly ServiceManager _instance = new ServiceManager();
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        private ServiceManager() { }

        public static ServiceManager Instance
        {
            get { return _instance; }
        }

        public void AddService(Type serviceType, object service)
        {
            lock (_services)
            {
                // Indexer assignment replaces any object already registered under this exact type
                // instead of throwing on a duplicate.
                _services[serviceType] = service;
            }
        }

        /// <summary>
        /// 获取服务，未登记时返回null
        /// </summary>
        public object GetService(Type serviceType)
        {
            lock (_services)
            {
                object service;
                // Lookup is by exact Type, so a service registered under an interface is not found
                // by its concrete class.
                return _services.TryGetValue(serviceType, out service) ? service : null;
            }
        }

        public void RemoveService(Type serviceType)
        {
            lock (_services)
            {
                _services.Remove(serviceType);
            }
        }
    }
}
