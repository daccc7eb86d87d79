// Stand-in for the old Unity 2/3 namespace Microsoft.Practices.Unity: the served Unity 5 (namespace Unity)
// does the work; these types only give it the old names, with the members the callers use.
namespace Microsoft.Practices.Unity
{
    using System;
    using global::Unity.Lifetime;

    /// <summary>The container interface under its old name.</summary>
    public interface IUnityContainer : global::Unity.IUnityContainer
    {
    }

    /// <summary>Unity 5's container, also answering for the old interface.</summary>
    public class UnityContainer : global::Unity.UnityContainer, IUnityContainer
    {
        public UnityContainer()
        {
            // Unity 5 answers for its own IUnityContainer; callers ask for the old one.
            ((global::Unity.IUnityContainer)this).RegisterInstance(typeof(IUnityContainer), null, this, new ExternallyControlledLifetimeManager());
        }
    }

    public class ContainerControlledLifetimeManager : global::Unity.Lifetime.ContainerControlledLifetimeManager
    {
    }

    public class InjectionConstructor : global::Unity.Injection.InjectionConstructor
    {
        public InjectionConstructor(params object[] parameterValues)
            : base(parameterValues)
        {
        }
    }

    /// <summary>The generic helpers of the old API, handed on to Unity 5's.</summary>
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, params global::Unity.Injection.InjectionMember[] injectionMembers)
            where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container, injectionMembers);
            return container;
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, params global::Unity.Injection.InjectionMember[] injectionMembers)
            where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container, name, injectionMembers);
            return container;
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager, params global::Unity.Injection.InjectionMember[] injectionMembers)
            where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(container, (ITypeLifetimeManager)lifetimeManager, injectionMembers);
            return container;
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, string name, params global::Unity.Injection.InjectionMember[] injectionMembers)
        {
            global::Unity.UnityContainerExtensions.RegisterType<T>(container, name, injectionMembers);
            return container;
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance)
        {
            global::Unity.UnityContainerExtensions.RegisterInstance<TInterface>(container, instance);
            return container;
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, string name, TInterface instance)
        {
            global::Unity.UnityContainerExtensions.RegisterInstance<TInterface>(container, name, instance);
            return container;
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return global::Unity.UnityContainerExtensions.Resolve<T>(container);
        }

        public static T Resolve<T>(this IUnityContainer container, string name)
        {
            return global::Unity.UnityContainerExtensions.Resolve<T>(container, name);
        }
    }
}
