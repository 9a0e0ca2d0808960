using System;

namespace QuaviZo.sources
{
    /// <summary>
    /// The library requested from the media list actions (their type argument). The plain
    /// numbers 2, 5, 11, 16 and 28 of the same switches are other libraries, so these values stay
    /// clear of them; designs and templates are the 3 and 4 that the second switch writes plainly.
    /// </summary>
    public enum telrevexUpdateCommands
    {
        mediaitems_request_designs = 3,
        mediaitems_request_templates = 4,
        mediaitems_request_reference_templates = 6,
        mediaitems_request_groups = 7,
        mediaitems_request_millenium = 8,
        mediaitems_request_android = 9,
    }
}
