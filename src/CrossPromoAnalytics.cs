/*
 * Builds cross-promotion analytics events and sends them through the AnalyticsSender held by the
 * AppController singleton. The popup and offer-wall methods fill in a fresh AnalyticsEvent on each
 * call. Click-type events get a platform suffix appended to their label by AddPlatformToLabel.
 * Separately, GetEventJson flattens offer-wall client and banner info, plus user profile fields
 * when a profile exists, into a JSON string that SendEvent hands to EventTracker. No state is kept
 * between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossPromoAnalytics {
    public CrossPromoAnalytics() {
    }

    public static void SendPopup(bool clickPlay, string ProjectSlug, bool fromLives) {
        // Only an exactly empty slug stops the send; a null slug is not equal to string.Empty and
        // goes on.
        if(ProjectSlug == string.Empty)
            return;
        AppController controller = AppController.GetInstance();
        AnalyticsEvent ae = new AnalyticsEvent();
        ae.event_name = "app cross promo";
        ae.event_id = "10.1";
        ae.event_category = "screen view";
        // clickPlay switches the view defaults (id 10.1, "screen view") to the open-app pair
        // (10.2, "open app"); the event name is the same either way.
        if(clickPlay) {
            ae.event_category = "open app";
            ae.event_id = "10.2";
        }
        ae.event_label = ProjectSlug;
        // The label already holds the slug, so slug "abc" on an Android player becomes
        // "abc-Android".
        AddPlatformToLabel(ae);
        ae.screen = "win first level session";
        // clickPlay and fromLives are independent, so a click event can carry either screen.
        if(fromLives) {
            ae.screen = "end attempts";
        }
        
        controller.AnalyticsSender.SendEvent(ae);
    }

    /// <summary>
    /// View event: the label is the fixed "offerwall" with no platform suffix, and the number of
    /// banners shown goes in value6.
    /// </summary>
    public static void SendOfferWallView (int bannersCount) {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent ae = new AnalyticsEvent();
        ae.event_id = "10.1";
        ae.event_name = "app cross promo";
        ae.event_category = "screen view";
        ae.event_label = "offerwall";
        ae.value6 = bannersCount;
        ae.screen = "offerwall";
        controller.AnalyticsSender.SendEvent(ae);   
    }

    /// <summary>
    /// Click counterpart of the view event: same id and category as a popup click, with the slug
    /// plus platform suffix as label.
    /// </summary>
    public static void SendOfferWallClick (string slug, int bannersCount) {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent ae = new AnalyticsEvent();
        ae.event_id = "10.2";
        ae.event_name = "app cross promo";
        ae.event_category = "open app";
        ae.event_label = slug;
        ae.value6 = bannersCount;
        AddPlatformToLabel(ae);
        ae.screen = "offerwall";
        controller.AnalyticsSender.SendEvent(ae);
    }

    /// <summary>
    /// Changes the event's label in place; on any other platform, such as the editor, the label is
    /// left as it is.
    /// </summary>
    private static void AddPlatformToLabel(AnalyticsEvent aEvent) {
        if(Application.platform == RuntimePlatform.Android) {
            aEvent.event_label += "-Android";
        } else if(Application.platform == RuntimePlatform.IPhonePlayer) {
            aEvent.event_label += "-iOS";
        }
    }

    /// <summary>
    /// Both arguments and cachedBanner.Format must be non-null, because their members are read
    /// directly. Keys go in as two fixed client fields, then the client fields, banner fields and
    /// optional profile fields.
    /// </summary>
    public static string GetEventJson(string event_name, OfferWallClientInfo cachedClientInfo, OfferWallBannerInfo cachedBanner) {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        
        dictionary.Add("app", "crosspromo");
        dictionary.Add("client_ads_version", "U.1.0");
        
        dictionary.Add("event", event_name);
        dictionary.Add("client_space_id", cachedClientInfo.Id);
        dictionary.Add("client_project", cachedClientInfo.ProjectSlug);
        dictionary.Add("client_project_id", cachedClientInfo.ProjectId);
        dictionary.Add("client_platform", cachedClientInfo.PlatformCode);
        dictionary.Add("space_type", cachedClientInfo.SpaceTypeCode);
        dictionary.Add("campaign_id", cachedClientInfo.CampaignId);
        dictionary.Add("campaign", cachedClientInfo.CampaignSlug);
        
        dictionary.Add("ad_project", cachedBanner.ProjectSlug);
        dictionary.Add("ad_project_id", cachedBanner.ProjectId);
        dictionary.Add("ad_platform", cachedBanner.ApplicationPlatform);
        dictionary.Add("banner_id", cachedBanner.ID);
        dictionary.Add("format_code", cachedBanner.Format.Code);
        
        // User fields are added only when a profile is available.
        SocialProfile profile = Integration.GetUserProfile();
        if(profile != null) {
            dictionary.Add("user_country_app", profile.Country);
            dictionary.Add("user_city_app", profile.City);
            dictionary.Add("user_age_app", profile.Age);
            // A Sex value other than 0, 1 or 2 leaves user_gender_app out of the JSON.
            switch (profile.Sex) {
            case 0: 
                dictionary.Add("user_gender_app", "z"); break;
            case 1: 
                dictionary.Add("user_gender_app", "f"); break;
            case 2: 
                dictionary.Add("user_gender_app", "m"); break;
            } 
        } 

        // Dictionary.Add throws on a repeated key, so each key above must stay unique; the
        // dictionary becomes the JSON fields and its serialized text is returned.
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields = dictionary;
        return json.serialized;
    }

    /// <summary>
    /// Sends a prebuilt JSON string, such as the one GetEventJson returns, without changing it.
    /// </summary>
    public static void SendEvent (string jsonString) {
        EventTracker.Instance.Send(jsonString);
    }
}
