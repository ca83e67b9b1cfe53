/// <summary>
/// Media metadata keys, numbered as libvlc_meta_t.
/// </summary>
internal enum MetaType
{
    Title, Artist, Genre, Copyright, Album, TrackNumber, Description, Rating, Date, Setting, URL,
    Language, NowPlaying, Publisher, EncodedBy, ArtworkURL, TrackID, TrackTotal, Director, Season,
    Episode, ShowName, Actors, AlbumArtist, DiscNumber, DiscTotal
}

/// <summary>
/// The same keys as the native functions take them; cast from MetaType.
/// </summary>
internal enum NativeMetaType
{
    Title, Artist, Genre, Copyright, Album, TrackNumber, Description, Rating, Date, Setting, URL,
    Language, NowPlaying, Publisher, EncodedBy, ArtworkURL, TrackID, TrackTotal, Director, Season,
    Episode, ShowName, Actors, AlbumArtist, DiscNumber, DiscTotal
}
