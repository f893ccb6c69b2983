/*
 * Ordered list of rule providers for one request type that passes a request only when every
 * provider accepts it. Adding a provider twice or removing one that is absent throws, and a null
 * provider throws from the containment check both paths use.
 */
using System;
using System.Collections.Generic;

namespace Prinetix.Swaperoo
{
    public class RuleChain<T>
    {
        private readonly List<IRuleProvider<T>> rules = new List<IRuleProvider<T>>();

        /// <summary>
        /// Stops at the first duplicate with an exception, leaving the providers added before it in
        /// the chain.
        /// </summary>
        public void AddRules(IRuleProvider<T>[] newRules)
        {
            foreach (var rule in newRules)
            {
                AddRule(rule);
            }
        }

        public void AddRule(IRuleProvider<T> rule)
        {
            if (ContainsRule(rule))
            {
                throw new Exception("Rule is already added to the chain.");
            }

            rules.Add(rule);
        }

        public void RemoveRule(IRuleProvider<T> rule)
        {
            if (!ContainsRule(rule))
            {
                throw new Exception("Rule is not contained in the chain.");
            }

            rules.Remove(rule);
        }

        public bool ContainsRule(IRuleProvider<T> rule)
        {
            if (rule == null)
            {
                throw new NullReferenceException("Rule can't be null.");
            }

            return rules.Contains(rule);
        }

        /// <summary>
        /// Short-circuits on the first rejecting rule in insertion order; with no rules every
        /// target passes.
        /// </summary>
        public bool IsTargetValid(T target)
        {
            foreach (var rule in rules)
            {
                if (!rule.IsTargetValid(target))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
