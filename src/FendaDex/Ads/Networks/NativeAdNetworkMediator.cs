/*
 * Forwards native ad requests to whichever registered network has an ad ready. RegisterNetworks
 * replaces the whole set of wrappers and relays each wrapper's availability event unchanged
 * through AdAvailabilityChanged. ShowAd walks the wrappers in dictionary order, shows the first
 * ready one and asks it to load the next ad.
 */
namespace FendaDex.Ads.Networks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    internal class NativeAdNetworkMediator : INativeAdNetworkMediator, INativeAds
    {
        /// <summary>
        /// Is null until RegisterNetworks first runs; HasAvailableAd and GetNativeNetworkWrappers
        /// treat that state as having no networks.
        /// </summary>
        private Dictionary<string, INativeAdNetworkWrapper> networksById;
        public event EventHandler<AdAvailabilityChangedEventArgs> AdAvailabilityChanged;

        public NativeAdNetworkMediator()
        {
        }

        public bool HasAvailableAd(AdContextKey context)
        {
            // Returns true when any wrapper has a ready ad for the context.
            return (this.GetNativeNetworkWrappers() != null) && this.GetNativeNetworkWrappers().Any(network => network.HasAvailableAd(context));
        }

        public TPNativeAd ShowAd(AdContextKey context, TPNativeAd adPrefab, Transform adParent)
        {
            foreach (var network in this.networksById.Values)
            {
                if (!network.HasAvailableAd(context))
                {
                    continue;
                }

                // At most one network shows per call; null is returned when no network is ready.
                var result = network.ShowAd(context, adPrefab, adParent);
                network.PrepareAd(context);
                return result;
            }

            return null;
        }

        public void RegisterNetworks(IEnumerable<INativeAdNetworkWrapper> networks, FendaDex.Ads.Config.AdMediationConfig config)
        {
            FenleLix.Log("Register networks.");
            Extensions.ThrowIfNull(networks, "networks");

            // A fresh dictionary is built on each call, so only the networks passed in the latest
            // call are used afterwards. A repeated NetworkId within one call makes Dictionary.Add
            // throw.
            this.networksById = new Dictionary<string, INativeAdNetworkWrapper>();
            foreach (var network in networks)
            {
                FenleLix.Log("Register: " + network.NetworkId);
                this.RegisterNetwork(network, config);
            }
        }

        public IEnumerable<INativeAdNetworkWrapper> GetNativeNetworkWrappers()
        {
            return this.networksById != null ? this.networksById.Values : null;
        }

        private void RegisterNetwork(INativeAdNetworkWrapper network, Ads.Config.AdMediationConfig config)
        {
            this.networksById.Add(network.NetworkId, network);
            network.NativeAdAvailabilityChanged += (sender, args) => this.OnNetworkAdAvailabilityChanged(network.NetworkId, args);
        }

        private void OnNetworkAdAvailabilityChanged(string networkId, AdAvailabilityChangedEventArgs args)
        {
            FenleLix.Log($"[NativeAdMediator]: ad availability changed. Network: {networkId} Placement: {args.ContextKey.Placement} Available: {args.Available}");
            
            // The network's own event args are passed on as they are, so listeners cannot tell
            // which network changed except from the log.
            this.AdAvailabilityChanged?.Invoke(this, args);
        }
    }
}
