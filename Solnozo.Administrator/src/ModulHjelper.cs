/*
 * Answers, per consumer, whether a given optional module is switched on by testing the consumer's
 * AdditionalModules value for a fixed module name. Every method throws ArgumentNullException for a
 * null consumer and returns false when AdditionalModules is null. Callers can therefore test
 * modules without first checking that field themselves.
 */
using eDocument.Core.Services;
using Service = eDocument.Core.Services.Service;
namespace Solnozo.Administrator
{
    public static class ModulHjelper
    {
        public static bool HasTwoKeyValueFields(Service.Consumer consumer)
        {
            if (consumer == null) throw new System.ArgumentNullException("consumer");
            // The null test comes first, so Contains is reached only when AdditionalModules has a
            // value.
            return consumer.AdditionalModules != null && consumer.AdditionalModules.Contains("Solnozo.Administrator.TwoKeyValueFields");
        }

        public static bool IdPortenAuthentication(Service.Consumer consumer)
        {
            if (consumer == null) throw new System.ArgumentNullException("consumer");
            return consumer.AdditionalModules != null && consumer.AdditionalModules.Contains("Kommune24-7.IdPortenAuth");
        }

        public static bool HasSearchModule(Service.Consumer consumer)
        {
            if (consumer == null) throw new System.ArgumentNullException("consumer");
            return consumer.AdditionalModules != null && consumer.AdditionalModules.Contains("Solnozo.Administrator.Search");
        }

        public static bool HasDibsModule(Service.Consumer consumer)
        {
            if (consumer == null) throw new System.ArgumentNullException("consumer");
            return consumer.AdditionalModules != null && consumer.AdditionalModules.Contains("Kommune24-7.Dibs");
        }

        public static bool HasDifiSignModule(Service.Consumer consumer)
        {
            if (consumer == null) throw new System.ArgumentNullException("consumer");
            return consumer.AdditionalModules != null &&
                   consumer.AdditionalModules.Contains("Kommune24-7.DifiSignering");
        }
    }
}
