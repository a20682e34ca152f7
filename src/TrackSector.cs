/*
 * Holds the serializable settings for one stretch of a track: its span as fractions of the track
 * length, plus grip, deceleration and look-ahead values and a display color. Each public property
 * wraps one serialized field, and length is derived from the two span fractions. The constructors
 * either keep the field defaults, copy another sector, or set every value, with the start fraction
 * defaulting to 0.
 */
using UnityEngine;

[System.Serializable]
public class TrackSector {

    [SerializeField]
    protected float _percentageStartOfSector; // 0 = start of the track 1 = end of the track
    [SerializeField]
    protected float _gripModifier = 0.5f;
    [SerializeField]
    protected float _decelerationModifier = 0.1f;
    [SerializeField]
    protected float _lookAheadDistance = 0.01f;
    [SerializeField]
    protected float _percentageEndOfSector = 1f; // 0 = start of the track 1 = end of the track
    [SerializeField]
    protected Color _color = Color.cyan;

    /// <summary>
    /// Keeps the field defaults: start 0, end 1, grip 0.5, deceleration 0.1, look-ahead 0.01, cyan.
    /// </summary>
    public TrackSector() {
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    public TrackSector(TrackSector other) {
        this.gripModifier = other.gripModifier;
        this.decelerationModifier = other.decelerationModifier;
        this.lookAheadDistance = other.lookAheadDistance;
        this._percentageStartOfSector = other.percentageStartOfSector;
        this.percentageEndOfSector = other.percentageEndOfSector;
        this.color = other.color;
    }

    /// <summary>
    /// Starts the sector at the very beginning of the track (0) and passes everything else on to
    /// the full constructor.
    /// </summary>
    public TrackSector(float gripModifier, float decelerationModifier, float lookAheadDistance,
            float percentageEndOfSector, Color color) : this(gripModifier, decelerationModifier, lookAheadDistance, 0f, percentageEndOfSector, color) {
    }

    /// <summary>
    /// Values are stored as given; nothing clamps them to 0..1 or checks that start precedes end.
    /// </summary>
    public TrackSector(float gripModifier, float decelerationModifier, float lookAheadDistance,
            float percentageStartOfSector, float percentageEndOfSector,  Color color) {
        this.gripModifier = gripModifier;
        this.decelerationModifier = decelerationModifier;
        this.lookAheadDistance = lookAheadDistance;
        this.percentageStartOfSector = percentageStartOfSector;
        this.percentageEndOfSector = percentageEndOfSector;
        this.color = color;
    }

    public float gripModifier {
        get {
            return _gripModifier;
        }
        set {
            _gripModifier = value;
        }
    }

    public float decelerationModifier {
        get {
            return _decelerationModifier;
        }
        set {
            _decelerationModifier = value;
        }
    }

    public float lookAheadDistance {
        get {
            return _lookAheadDistance;
        }
        set {
            _lookAheadDistance = value;
        }
    }

    public float percentageStartOfSector {
        get {
            return _percentageStartOfSector;
        }
        set {
            _percentageStartOfSector = value;
        }
    }

    public float percentageEndOfSector {
        get {
            return _percentageEndOfSector;
        }
        set {
            _percentageEndOfSector = value;
        }
    }

    /// <summary>
    /// With start 0.25 and end 0.75 this is 0.5 of the track; it is negative if end is below start.
    /// </summary>
    public float length {
        get {
            return _percentageEndOfSector - _percentageStartOfSector;
        }
    }

    public Color color {
        get {
            return _color;
        }
        set {
            _color = value;
        }
    }

}
