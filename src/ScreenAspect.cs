public enum ScreenAspect
{
    /// <summary>
    /// None is 0; the others go from 5:4 (1.25) up to 16:9 (1.78).
    /// </summary>
    None,
    ASPECT_5_4,
    ASPECT_4_3,
    ASPECT_3_2,
    ASPECT_16_10,
    ASPECT_5_3,
    ASPECT_16_9
}
