<html>
<head>
<title>fenvozo administration - Upload a file</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Upload a file</h1>
<form method="post" action="/admin" enctype="multipart/form-data">
<input type="hidden" name="form" value="filesys_upload">
<div class="error">%error_message%</div>
<input type="hidden" name="basedir" value="%basedir%">
<p>Into %basedir%</p>
<table class="fields">
<tr><td>File</td><td><input type="file" name="file"></td></tr>
<tr><td>Overwrite</td><td><input type="checkbox" name="overwrite" value="y" %overwrite%></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
