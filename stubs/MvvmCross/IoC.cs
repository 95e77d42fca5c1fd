// Stand-in for MvvmCross's IoC container (MvvmCross is not served by any registry here): singletons,
// lazy singletons, types built by constructor injection, and the CreatableTypes helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterSingleton(Type type, Func<object> constructor);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType(Type from, Type to);
        object IoCConstruct(Type type);
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _factories.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> factory;
            lock (_lock)
            {
                if (!_factories.TryGetValue(type, out factory))
                    throw new InvalidOperationException($"Nothing is registered for {type.FullName}");
            }
            return factory();
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Set(typeof(TInterface), () => instance);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), constructor);
        }

        /// <summary>
        /// The constructor runs once, on the first resolve.
        /// </summary>
        public void RegisterSingleton(Type type, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor);
            Set(type, () => lazy.Value);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            RegisterType(typeof(TFrom), typeof(TTo));
        }

        public void RegisterType(Type from, Type to)
        {
            Set(from, () => IoCConstruct(to));
        }

        /// <summary>
        /// Builds the type through its public constructor with the most parameters, resolving each
        /// parameter from the container.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            // This stub resolves every parameter of the widest public constructor, so any
            // unregistered parameter type throws, including an optional one. MvvmCross's container
            // can fall back to an optional parameter's default value.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        private void Set(Type type, Func<object> factory)
        {
            lock (_lock)
                _factories[type] = factory;
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>
        /// Classes of the assembly that can be built: not abstract, not generic, with a public
        /// constructor.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
        {
            return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));
        }

        /// <summary>
        /// One instance per implementation, built on the first resolve under any of its types.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                var lazy = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.IoCProvider.RegisterSingleton(serviceType, () => lazy.Value);
            }
        }
    }
}
