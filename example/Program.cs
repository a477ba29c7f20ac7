using WheelsOnRun.Example;

// Plays the engine's part: builds the scene, runs its first frame, then runs one typed command a line.
Scene.Build();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    Commands.Run(line);
}
