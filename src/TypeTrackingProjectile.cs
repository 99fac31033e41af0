/// <summary>
/// Tracking variants: TrackUpdate alone, or TrackUpdateAndTrigger.
/// </summary>
public enum TypeTrackingProjectile
{
	TrackUpdate,
	TrackUpdateAndTrigger
}
