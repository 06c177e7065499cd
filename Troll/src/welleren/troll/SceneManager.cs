/*
 * Keeps a list of scenes and, on each update, calls update and then rendering on every visible one
 * in the order they were added. set_scene hides the current scene and shows the given one, which
 * must not be null. A scene is updated only if it was also added with add_scene. release releases
 * every listed scene, visible or not.
 */
using System.Collections.Generic;

namespace welleren.troll
{
    public class SceneManager
    {
        List<Scene> scenes = new List<Scene>();
        Scene current_scene = null;

        public SceneManager()
        {

        }

        public void init()
        {

        }

        public void update()
        {
            foreach (Scene scene in scenes)
            {
                if (scene.Visible)
                {
                    scene.update();
                    scene.rendering();
                }
            }
        }

        public void draw()
        {

        }

        public void add_scene(Scene scene)
        {
            scenes.Add(scene);
        }

        public void rmv_scene(Scene scene)
        {
            scenes.Remove(scene);
        }
        public void set_scene(Scene scene, int transition)
        {
            if (current_scene != null)
                current_scene.Visible = false;

            current_scene = scene;
            current_scene.Visible = true;
        }

        public void release()
        {
            foreach (Scene scene in scenes)
                scene.release();
        }
    }
}
