/*
 * Holds one Facebook user's id, name, picture and friend list and fills them from Graph API
 * requests. fPopulate fetches the profile fields for an id and raises OnProfileAcquired. It can
 * then chain fDownloadPicture and fDownloadFriends, both of which need the id it has set. Pictures
 * load in a coroutine started on tGame.Instance through fetchImageAtUrl. Friends become new
 * tFacebookProfile objects that hold their fields but no downloaded picture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class tFacebookProfile
{
    public const string cGraphRequest_Me = "me";
    /// <summary>
    /// Appended to a user id; asks for 64 by 64 picture data and the installed field, the same
    /// fields the friends request uses.
    /// </summary>
    private const string cGraphRequest_Profile = "?fields=id,name,picture.width(64).height(64),installed";
    private const string cGraphRequest_Friends = "friends";

    private string mId;
    private string mName;
    private string mPictureUrl;
    private bool mPictureIsSilhouette;
    private Texture2D mPicture;
    private bool mAppInstalled;

    private List<tFacebookProfile> mFriends;

    /// <summary>
    /// A blank profile defaults to a silhouette picture, so fDownloadPicture on it uses the default
    /// texture without a request.
    /// </summary>
    public tFacebookProfile() : this(string.Empty, string.Empty, string.Empty, true, false){}
    /// <summary>
    /// These callback fields start as no-ops so they can be invoked without a null check; assigning
    /// to them replaces rather than adds.
    /// </summary>
    public System.Action OnProfileAcquired = () => {};
    public System.Action OnFriendsAcquired = () => {};

    public tFacebookProfile(string id, string name, string pictureUrl, bool isPictureSilhouette, bool appInstalled)
    {
        mId = id;
        mName = name;
        mPictureUrl = pictureUrl;
        mPictureIsSilhouette = isPictureSilhouette;
        mAppInstalled = appInstalled;
        mPicture = null;

        mFriends = new List<tFacebookProfile>();
    }

    public static readonly tFacebookProfile Empty = new tFacebookProfile();
    /// <summary>
    /// True from the start of fPopulate until its Graph answer arrives, whether that answer is an
    /// error or data.
    /// </summary>
    public bool Populating{set;get;}

    public string fGetId()
    {
        return mId;
    }

    public string fGetName()
    {
        return mName;
    }

    public bool fPictureIsSilhouette()
    {
        return mPictureIsSilhouette;
    }

    public string fGetPictureUrl()
    {
        return mPictureUrl;
    }

    public Texture2D fGetPicture()
    {
        return mPicture;
    }

    public bool fAppInstalled()
    {
        return mAppInstalled;
    }

    public IEnumerable<tFacebookProfile> fGetFriends()
    {
        return mFriends;
    }

    /// <summary>
    /// On a Graph error, Populating is cleared and OnProfileAcquired does not fire.
    /// </summary>
    public void fPopulate(string id, bool downloadPicture, bool downloadFriends)
    {
        if (string.IsNullOrEmpty(id))
        {
            throw new ArgumentNullException("id");
        }

        Populating = true;
        // For example, the id "me" gives
        // "me?fields=id,name,picture.width(64).height(64),installed".
        var request = id + cGraphRequest_Profile;
        FB.API(request, Facebook.HttpMethod.GET, (result) => 
        {
            if (!string.IsNullOrEmpty(result.Error))
            { 
                Debug.LogError("tFacebookProfile.fPopulate - " + result.Error);
                Populating = false;
                return;
            }
            
            // The picture URL and silhouette flag sit two levels down, under picture and then
            // data.
            var resultDictionary = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var pictureDictionary = resultDictionary["picture"] as Dictionary<string, object>;
            var pictureDataDictionary = pictureDictionary["data"] as Dictionary<string, object>;

            mId = resultDictionary["id"] as string;
            mName = resultDictionary["name"] as string;
            mPictureUrl = pictureDataDictionary["url"] as string;
            mPictureIsSilhouette = (bool)pictureDataDictionary["is_silhouette"];
            // The app counts as installed when the response has an installed key at all; its value
            // is not read.
            mAppInstalled = resultDictionary.ContainsKey("installed");

            Populating = false;
            // Subscribers are told before the optional downloads start, so at that point mPicture
            // and mFriends may still hold older values.
            OnProfileAcquired();

            if (downloadPicture) {fDownloadPicture();}
            if (downloadFriends) {fDownloadFriends();}
        });
    }

    public void fDownloadPicture(System.Action callback = null)
    {
        if (callback == null)
        {
            callback = () => {};
        }

        // For a silhouette picture, the default texture is used without a download and the
        // callback runs before this method returns.
        if (mPictureIsSilhouette)
        {
            mPicture = tTextureHelper.FacebookDefaultTexture;
            callback();
            return;
        }

        if (string.IsNullOrEmpty(mId))
        {
            throw new ArgumentNullException("id");
        }

        // The texture is named after the user id; on a failed load mPicture becomes null and the
        // callback still runs.
        IEnumerator coroutine = fetchImageAtUrl(mPictureUrl, (picture) =>
        {
            mPicture = picture;
            if (mPicture != null)
            {
                mPicture.name = mId;
            }
            callback();
        });
        tGame.Instance.StartCoroutine(coroutine);
    }

    public static IEnumerator fetchImageAtUrl(string url, Action<Texture2D> completionHandler)
    {
        // The handler is called inside the using block, so it runs before the WWW is disposed.
        using (WWW www = new WWW(url))
        {
            yield return www;

            if (www.error != null)
            {
                Debug.Log("Error attempting to load profile image: " + www.error);

                if (completionHandler != null)
                {
                    completionHandler(null);
                }
            }
            else if (completionHandler != null)
            {
                completionHandler(www.texture);
            }
        }
    }

    /// <summary>
    /// Each answer replaces the friends of the one before. Only the first page of "data" is read.
    /// </summary>
    public void fDownloadFriends()
    {
        if (string.IsNullOrEmpty(mId))
        {
            throw new ArgumentNullException("id");
        }

        var request = mId + "/friends?fields=id,name,picture.width(64).height(64),installed";
        FB.API(request, Facebook.HttpMethod.GET, (result) => 
        {            
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("tFacebookProfile.fDownloadFriends - " + result.Error);
                return;
            }

            var resultDictionary = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var objectList = resultDictionary["data"] as List<object>;
            // Cleared only when the answer has no error, so a failed request keeps the previous
            // friends.
            mFriends.Clear();

            foreach (var friend in objectList)
            {
                var friendDictionary = friend as Dictionary<string, object>;
                var pictureDictionary = friendDictionary["picture"] as Dictionary<string, object>;
                var pictureDataDictionary = pictureDictionary["data"] as Dictionary<string, object>;

                // Each friend is read from the same id, name, picture and installed shape as
                // fPopulate; its picture is downloaded only if fDownloadPicture is later called on
                // it.
                var newFriend = new tFacebookProfile(friendDictionary["id"] as string, 
                                                     friendDictionary["name"] as string, 
                                                     pictureDataDictionary["url"] as string, 
                                                     (bool)pictureDataDictionary["is_silhouette"], 
                                                     friendDictionary.ContainsKey("installed"));
                mFriends.Add(newFriend);
            }

            OnFriendsAcquired();
        });
    }

    public IEnumerable<tFacebookProfile> fQueryFriendSubset(IEnumerable<string> friendIds)
    {
        // A hash set makes each lookup constant time and collapses duplicate ids. The result
        // follows mFriends order, so ids b, a, b against friends a, b, c give a, then b.
        var friendIdHashSet = new HashSet<string>();
        foreach (var id in friendIds)
        {
            friendIdHashSet.Add(id);
        }

        var subset = new List<tFacebookProfile>();
        foreach (var friend in mFriends)
        {
            if (friendIdHashSet.Contains(friend.mId))
            {
                subset.Add(friend);
            }
        }
        return subset;
    }
}
