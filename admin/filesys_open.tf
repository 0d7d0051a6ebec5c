<p><a href="/admin?form=filesys&amp;action=export&amp;basedir=%basedir%&amp;key=%key%">Download %filename%</a></p>
