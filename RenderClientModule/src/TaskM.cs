/*
 * Builds the nested object graph for one render task: a file id, an analysis file, a slave count,
 * the application settings (a software Hashtable and a list of plugin Hashtables) and the render
 * settings (cameras, layers, frame range, frame offset, output size, renderer). Every child object
 * and collection is created with its field, so a new TaskM can be walked down to any leaf without
 * null checks unless a setter replaces a branch with null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RenderClient.Module
{
    public class TaskM
    {
        public string fileid { get { return _fileid; } set { _fileid = value; } }
        public string analysisfile { get { return _analysisfile; } set { _analysisfile = value; } }
        public int slaves { get { return _slaves; } set { _slaves = value; } }
        public TaskApplicationsM applications { get { return _applications; } set { _applications = value; } }
        public TaskSettingM settings { get { return _settings; } set { _settings = value; } }

        private string _fileid = "";
        private string _analysisfile = "";
        /// <summary>
        /// A new task asks for 5 slaves unless it is set to another value.
        /// </summary>
        private int _slaves = 5;
        private TaskApplicationsM _applications = new TaskApplicationsM();
        private TaskSettingM _settings = new TaskSettingM();
    }

    public class TaskApplicationsM
    {
        /// <summary>
        /// Untyped Hashtable, so keys and values are not checked and readers must cast what they
        /// get out.
        /// </summary>
        public Hashtable softwareconfig
        {
            get { return _softwareconfig; }
            set { _softwareconfig = value; }
        }

        public List<Hashtable> pluginconfig
        {
            get { return _pluginconfig; }
            set { _pluginconfig = value; }
        }

        private Hashtable _softwareconfig = new Hashtable();
        private List<Hashtable> _pluginconfig = new List<Hashtable>();
    }

    public class TaskSettingM
    {
        public TaskRenderCameraM cameraconfig { get { return _cameraconfig; } set { _cameraconfig = value; } }
        public TasklayersM layers { get { return _layers; } set { _layers = value; } }
        public TaskframesrangeconfigM framesrangeconfig { get { return _framesrangeconfig; } set { _framesrangeconfig = value; } }
        /// <summary>
        /// The frame offset is text, not a number, and starts empty.
        /// </summary>
        public string framesoffset { get { return _framesoffset; } set { _framesoffset = value; } }
        public outputwidthheightM outputwidthheight { get { return _outputwidthheight; } set { _outputwidthheight = value; } }
        public string renderer { get { return _renderer; } set { _renderer = value; } }
        private TaskRenderCameraM _cameraconfig = new TaskRenderCameraM();
        private TasklayersM _layers = new TasklayersM();
        private TaskframesrangeconfigM _framesrangeconfig = new TaskframesrangeconfigM();
        private string _framesoffset = "";
        private outputwidthheightM _outputwidthheight = new outputwidthheightM();
        private string _renderer = string.Empty;
    }

    public class TaskRenderCameraM
    {
        public List<String> renderCameras { get { return _renderCameras; } set { _renderCameras = value; } }
        private List<String> _renderCameras = new List<String>();
    }
    public class TasklayersM
    {
        public List<String> renderLayers { get { return _renderLayers; } set { _renderLayers = value; } }
        private List<String> _renderLayers = new List<String>();
    }

    /// <summary>
    /// The start and end frames are kept as separate strings, empty by default, so callers must
    /// parse them and check that start is not after end.
    /// </summary>
    public class TaskframesrangeconfigM
    {
        public string startFrame { get { return _startFrame; } set { _startFrame = value; } }
        public string endFrame { get { return _endFrame; } set { _endFrame = value; } }
        private string _startFrame = "";
        private string _endFrame = "";
    }

    /// <summary>
    /// The output width and height are strings that start empty; an empty value is not the same as
    /// zero and must be handled before parsing.
    /// </summary>
    public class outputwidthheightM
    {
        public string width { get { return _width; } set { _width = value; } }
        public string height { get { return _height; } set { _height = value; } }
        private string _width = "";
        private string _height = "";
    }
}
