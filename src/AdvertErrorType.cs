public enum AdvertErrorType
{
	Unknown,
	FailedToLoad,
	FailedToShow
}
